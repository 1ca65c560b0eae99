// Replacement for the match-3 framework's analytics front-end: the project's integrations are kept
// as IAnalyticsIntegration.Parameters in Resources/Analytics (a JSON list of { typeName, json });
// each is deserialized through IAnalyticsIntegration and initialized on first use, and every event is
// handed on to each of them. The services behind them are not signed in and write events to the log.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Yurowm.GameCore {
    public static class BerryAnalytics {
        static List<IAnalyticsIntegration> integrations;

        static BerryAnalytics() {
            EngineLoop.onReset += () => integrations = null;
        }

        static List<IAnalyticsIntegration> Integrations() {
            if (integrations != null) return integrations;
            integrations = new List<IAnalyticsIntegration>();
            TextAsset file = Resources.Load<TextAsset>("Analytics");
            if (file == null) return integrations;
            foreach (IAnalyticsIntegration.Parameters p in JsonConvert.DeserializeObject<List<IAnalyticsIntegration.Parameters>>(file.text)) {
                IAnalyticsIntegration integration = IAnalyticsIntegration.Deserialize(p);
                if (integration == null) continue;
                integration.Initialize();
                integrations.Add(integration);
            }
            return integrations;
        }

        // keyValues are "Key:Value" pairs.
        public static void Event(string name, params string[] keyValues) {
            foreach (IAnalyticsIntegration integration in Integrations()) integration.Event(name, keyValues);
        }
    }
}
