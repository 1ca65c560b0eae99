/*
 * Binds a toggle to the vibration setting with inverted meaning: on means vibration is off.
 * Turning it off re-enables vibration and gives a 50 ms pulse, and ItemCounter.refresh brings the
 * toggle back in line with the setting.
 */
using UnityEngine;
using UnityEngine.UI;
using Solsalor.GameCore;

public class VibrationSetToggle : MonoBehaviour
{
    [SerializeField]
    Toggle toggle;

    void Start()
    {
        OnRefresh();
        toggle.onValueChanged.AddListener(delegate {
            OnValueChanged(toggle.isOn);
        });

        ItemCounter.refresh += OnRefresh;
    }

    void OnDestroy()
    {
        ItemCounter.refresh -= OnRefresh;
    }

    void OnValueChanged(bool b)
    {
        Vibration.main.ChangeVibration(!b);
        if (!b)
            Vibration.main.Vibrate(50);
    }

    void OnRefresh()
    {
        toggle.isOn = !Vibration.main._isCanVibration;
    }
}
