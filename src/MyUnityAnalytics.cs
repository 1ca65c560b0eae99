/*
 * Unity Analytics back end. Each event is written to the console and then sent as a custom event,
 * with any sum added as a "sum" parameter and segmentation strings boxed to objects.
 */
#pragma warning disable 0649

using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Analytics;
using Solsalor.GameCore;

public class MyUnityAnalytics : IAnalyticsIntegration
{
    public override void Initialize()
    {

    }

    public override void Event(string eventName)
    {
        Debug.Log("!!!!!!!!!     MyUnityAnalytics " + eventName);
        AnalyticsEvent.Custom(eventName);
    }

    public override void Event(string eventName, float sum)
    {
        Debug.Log("!!!!!!!!!     MyUnityAnalytics " + eventName + "     sum" + "  " + sum);
        AnalyticsEvent.Custom(eventName, new Dictionary<string, object>() { { "sum", sum } });
    }

    public override void Event(string eventName, Dictionary<string, string> segmentation)
    {
        Debug.Log("!!!!!!!!!     MyUnityAnalytics " + eventName + ( (segmentation != null) ? "     segmentation"+ "   " + segmentation.Count : " null "));
        // A null or empty segmentation is sent as a plain event; the base key conversion returns
        // null when it meets bad keys.
        if (segmentation == null || segmentation.Count == 0) {
            AnalyticsEvent.Custom(eventName);
            return;
        }        
        
        AnalyticsEvent.Custom(eventName, segmentation.ToDictionary(x => x.Key, y => (object)y.Value));
    }

    public override string GetName()
    {
        return "UnityAnalytics";
    }

     /// <summary>
     /// JsonUtility stores public fields through Serialize, so these keys survive the Parameters
     /// round trip.
     /// </summary>
     public string ApiKey_iOS = "";

    public string ApiKey_Android = "";
}
