// Stand-in for the Echovoice UniversalAnalytics client (Echovoice.UniversalAnalytics): the
// analytics service is not rebuilt; each event is kept as a line in the track log (see
// TrackLog.cs) and completes at once.
using System;
using System.Threading.Tasks;
using StandIns;

namespace Echovoice.UniversalAnalytics
{
    public class UATracker
    {
        private readonly string trackingId;

        public UATracker(string trackingId)
        {
            this.trackingId = trackingId;
        }

        public Task TrackEventAsync(string category, string action, UAClient client)
        {
            TrackLog.Append("UA", "Event", category, action, trackingId, client.ClientId);
            return Task.FromResult(true);
        }
    }

    public class UAClient
    {
        internal string ClientId;
        internal string UserId;
        internal string UserAgent;

        public UAClient(Guid clientId)
        {
            ClientId = clientId.ToString();
        }

        public UAClient(string clientId, string userId)
        {
            ClientId = clientId;
            UserId = userId;
        }

        public void UserAgentOverride(string userAgent)
        {
            UserAgent = userAgent;
        }
    }
}
