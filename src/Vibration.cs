/*
 * Drives the Android vibrator through JNI and merges several requests made in one frame into one
 * vibration.
 */
using UnityEngine;
using UnityEngine.UI;
using Solsalor.GameCore;

public class Vibration : MonoBehaviourAssistant<Vibration>
{
    public bool _isCanVibration = true;

    AndroidJavaClass unityPlayer;
    AndroidJavaObject currentActivity;
    AndroidJavaObject vibrator;

    void Awake()
    {
        unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        vibrator = currentActivity.Call<AndroidJavaObject>("getSystemService", "vibrator");
    }

    void Start()
    {
        OnRefresh();

        ItemCounter.refresh += OnRefresh;
    }

    void OnRefresh()
    {
        // The setting is stored inverted: ChangeVibration writes "1" to disable and clears it to
        // enable, and any stored value other than empty reads as disabled.
        _isCanVibration = CurrentUser.main["isCanVibration"] == "";
    }

    public void ChangeVibration(bool canVib)
    {
        _isCanVibration = canVib;
        CurrentUser.main["isCanVibration"] = _isCanVibration ? "" : "1";
    }

    long? vibrationTime = null;

    public void Vibrate(long milliseconds)
    {
        if (!_isCanVibration) return;

        if (milliseconds <= 0) return;

        // Keeps the longest request: Vibrate(30), Vibrate(80) and Vibrate(50) in one frame give a
        // single 80 ms vibration in LateUpdate.
        if (!vibrationTime.HasValue || vibrationTime.Value < milliseconds)
            vibrationTime = milliseconds;
    }

    void LateUpdate ()
    {
        if (vibrationTime.HasValue)
        {
            long time = vibrationTime.Value;
            vibrationTime = null;
            vibrator.Call("vibrate", time);
        }
    }
}
