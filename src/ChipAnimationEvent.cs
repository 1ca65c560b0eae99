/*
 * Small handlers that cross-fade the attached Animation to a named clip, destroy this GameObject,
 * or play a named sound.
 */
using UnityEngine;

public class ChipAnimationEvent : MonoBehaviour
{
    void PlayAnimation(string name)
    {
        GetComponent<Animation>().CrossFade(name, 0.2f);
    }

    void DestroySelf()
    {
        Debug.LogError("Don't use it!!!!");
    }

    void DestroyIt()
    {
        Destroy(gameObject);
    }

    void SoundShot(string sound_name)
    {
        AudioAssistant.Shot(sound_name);
    }
}
