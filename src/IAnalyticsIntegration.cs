/*
 * Base class for analytics back ends. Subclasses must implement Event(name) and may override the
 * richer overloads, which otherwise fall back to plainer ones and drop the sum or the
 * segmentation. Instances are stored as a Parameters pair of the type's full name and JsonUtility
 * JSON. Deserialize looks that name up in allTypes, which the static constructor fills with every
 * non-abstract inheritor.
 */
#pragma warning disable 0649

using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Solsalor.GameCore;

[System.Serializable]
public abstract class IAnalyticsIntegration
{
    [System.Serializable]
    public class Parameters
    {
        public string typeName;
        public string json;

        public Parameters(string typeName, string json)
        {
            this.typeName = typeName;
            this.json = json;
        }
    }
    
    public static List<Type> allTypes;
    
    public abstract string GetName();

    virtual public void Initialize() 
    {
        
    }
    
    public abstract void Event(string eventName);
    
    virtual public void Event(string eventName, float sum)
    {
        Event(eventName);
    }

    virtual public void Event(string eventName, Dictionary<string, string> segmentation)
    {
        Event(eventName);
    }
    
    virtual public void Event(string eventName, params string[] keys)
    {
        Event(eventName, KeysToSementation(keys));
    }
    
    /// <summary>
    /// The sum is not passed on here; only the key segmentation reaches the dictionary overload.
    /// </summary>
    virtual public void Event(string eventName, float sum, params string[] keys)
    {
        Event(eventName, KeysToSementation(keys));
    }

    /// <summary>
    /// Splits each "key:value" entry at its colons, so {"level:3","mode:hard"} gives level=3 and
    /// mode=hard. Null or empty input, an entry without a colon, or a duplicate key yields null,
    /// and any parts after a second colon are dropped.
    /// </summary>
    public Dictionary<string, string> KeysToSementation(string[] keys)
    {
        if (keys == null || keys.Length == 0)
            return null;

        try
        {
            return keys.Select(k => k.Split(':')).ToDictionary(x => x[0], x => x[1]);

        }
        catch (Exception)
        { }
        return null;
    }

    public static IAnalyticsIntegration Deserialize(Parameters parameters)
    {
        // Matching uses the exact full type name, so renaming a subclass or moving it to another
        // namespace makes previously stored parameters deserialize to null.
        Type type = allTypes.FirstOrDefault(x => x.FullName == parameters.typeName);
        if (type == null)
            return null;
        
        try
        {
            // A parse failure is logged and returns null instead of throwing to the caller.
            return JsonUtility.FromJson(parameters.json, type) as IAnalyticsIntegration;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return null;
    }

    public Parameters Serialize()
    {
        return new Parameters(GetType().FullName, JsonUtility.ToJson(this));
    }

    static IAnalyticsIntegration()
    {
        allTypes = Utils.FindInheritorTypes<IAnalyticsIntegration>().Where(x => !x.IsAbstract).ToList();
    }
}
