/*
 * Plays the "UIButton" sound on each click of the required Button, through a ContentSound on the
 * same object if there is one and otherwise as a one-shot via AudioAssistant; GetSoundNames
 * reports that one name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Button))]
public class ButtonSound : MonoBehaviour, ISounded
{
    private ContentSound sound;

    // Start is called before the first frame update
    void Start()
    {
        sound = GetComponent<ContentSound>();
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        if (sound)
            sound.Play("UIButton");
        else
            AudioAssistant.Shot("UIButton");
    }

    public IEnumerator GetSoundNames()
    {
        yield return "UIButton";
    }
}
