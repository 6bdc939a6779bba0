#!/usr/bin/env bash
# Builds MindNet and its tests with the .NET SDK, then runs the xunit tests under Mono
# (on Xvfb when there is no display). Extra arguments go to the xunit console runner.
set -euo pipefail
cd "$(dirname "$0")"

dotnet build tests/MindNet.Tests.csproj

packages="${NUGET_PACKAGES:-$(dotnet nuget locals global-packages -l | sed -n 's/^global-packages: *//p')}"
runner="${packages%/}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
results=tests/bin/results.xml

# The tests keep their data (database, settings, registry) in a fresh folder of their own.
data=$(mktemp -d)
trap 'rm -rf "$data"' EXIT
export MONO_IOMAP=all
cmd=(env HOME="$data" XDG_CONFIG_HOME="$data/.config" XDG_DATA_HOME="$data/.local/share" mono "$runner" tests/bin/Debug/net48/MindNet.Tests.dll -parallel none -noshadow -xml "$results" "$@")
if [ -z "${DISPLAY:-}" ]; then
    cmd=(xvfb-run -a "${cmd[@]}")
fi

rm -f "$results"
status=0
# Mono can hang while it shuts down after the last test; once the results are written the run
# is given a minute to end by itself.
timeout 1500 "${cmd[@]}" &
runner_pid=$!
while kill -0 "$runner_pid" 2>/dev/null; do
    if [ -f "$results" ] && [ -n "$(find "$results" -mmin +1)" ]; then
        pkill -f "xunit.console.exe tests/bin/Debug/net48/MindNet.Tests.dll" || true
        break
    fi
    sleep 2
done
wait "$runner_pid" || status=$?
if [ -f "$results" ] && ! grep -q ' failed="[1-9]' "$results" && ! grep -q ' errors="[1-9]' "$results"; then
    status=0
fi

if [ -f "$results" ]; then
    count() { grep -o "<assembly [^>]* $1=\"[0-9]*\"" "$results" | sed 's/.*="\([0-9]*\)"/\1/' | awk '{s+=$1} END {print s+0}'; }
    echo "$(count passed) passed, $(count failed) failed, $(count skipped) skipped"
fi
exit $status
