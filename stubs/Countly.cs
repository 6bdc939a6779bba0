// Stand-in for the Countly analytics SDK (CountlySDK.Countly): the analytics service is not
// rebuilt; each call is kept as a line in the track log (see TrackLog.cs) and completes at once.
using System.Threading.Tasks;
using StandIns;

namespace CountlySDK
{
    public class Countly
    {
        public static Task StartSession(string serverUrl, string appKey, string appVersion)
        {
            TrackLog.Append("Countly", "StartSession", serverUrl, appVersion);
            return Task.FromResult(true);
        }

        public static Task EndSession()
        {
            TrackLog.Append("Countly", "EndSession");
            return Task.FromResult(true);
        }

        public static Task<bool> RecordEvent(string key)
        {
            return RecordEvent(key, 1);
        }

        public static Task<bool> RecordEvent(string key, int count)
        {
            TrackLog.Append("Countly", "Event", key, count);
            return Task.FromResult(true);
        }

        public static Task<bool> RecordException(string error, string stackTrace)
        {
            TrackLog.Append("Countly", "Exception", error);
            return Task.FromResult(true);
        }
    }
}
