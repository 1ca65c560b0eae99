// Stand-in for Unity Analytics (UnityEngine.Analytics): the service is not signed in, so each event
// is written to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics {
    public enum AnalyticsResult { Ok, NotInitialized }

    public static class AnalyticsEvent {
        public static AnalyticsResult Custom(string customEventName, IDictionary<string, object> eventData = null) {
            Debug.Log("Unity Analytics (not signed in): " + customEventName
                + (eventData != null ? " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)) : ""));
            return AnalyticsResult.NotInitialized;
        }
    }
}
