/*
 * Passes each change of the assigned slider's value to the AudioAssistant instance, as the
 * sound-effects volume when isSFXVolume is set and as the music volume otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;


public class ChangeAudioValue : MonoBehaviour
{
    [SerializeField]
    private Slider targetSlider;

    [SerializeField]
    private bool isSFXVolume;

    // Start is called before the first frame update
    void Start()
    {
        targetSlider.onValueChanged.AddListener(ValueChange);
    }

    private void ValueChange(float v)
    {
        if(isSFXVolume)
            MonoBehaviourAssistant<AudioAssistant>.main.ChangeSFXVolume(v);
        else
            MonoBehaviourAssistant<AudioAssistant>.main.ChangeMusicVolume(v);
    }
}
