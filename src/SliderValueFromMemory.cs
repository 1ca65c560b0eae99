/*
 * Each time it is enabled, sets the slider to the float stored in PlayerPrefs under key, or 0 when
 * nothing is stored.
 */
using UnityEngine;
using UnityEngine.UI;
using Solsalor.GameCore;

[RequireComponent(typeof(Slider))]
public class SliderValueFromMemory : MonoBehaviour
{
    Slider slider;

    public string key = "";

    void Awake()
    {
        slider = GetComponent<Slider>();
    }

    void OnEnable()
    {
        slider.value = PlayerPrefs.GetFloat(key);
    }
}
