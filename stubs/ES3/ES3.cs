// Replacement for Easy Save 3 (ES3): a value saved under a key as JSON (Unity's serialisation rules,
// through JsonUtility), kept in PlayerPrefs.
using UnityEngine;

public static class ES3 {
    public static void Save<T>(string key, T value) {
        PlayerPrefs.SetString(key, JsonUtility.ToJson(value));
        PlayerPrefs.Save();
    }

    public static T Load<T>(string key) {
        return JsonUtility.FromJson<T>(PlayerPrefs.GetString(key, ""));
    }
}
