/*
 * Plays the UI button sound when the toggle turns on, never when it turns off. It uses a
 * ContentSound on the object if there is one, and the shared AudioAssistant otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Solsalor.GameCore;

[RequireComponent(typeof(Toggle))]
public class ToggleSound : MonoBehaviour, ISounded {

    ContentSound sound;

    void Start()
    {
        sound = GetComponent<ContentSound>();

        GetComponent<Toggle>().onValueChanged.AddListener(OnValueChanged);
    }

    void OnValueChanged(bool b)
    {
        if (!b) return;

        if (sound)
            sound.Play("UIButton");
        else
            AudioAssistant.Shot("UIButton");
    }

    public System.Collections.IEnumerator GetSoundNames()
    {
        yield return "UIButton";
    }
}
