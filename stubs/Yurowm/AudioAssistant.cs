// Replacement for the match-3 framework's AudioAssistant: there is no sound output, so a shot is
// written to the log (unless the sound effects are muted); the music and sound effect volumes are
// saved in PlayerPrefs under musicVolumeKey and sfxVolumeKey (what the settings sliders read).
using UnityEngine;

namespace Yurowm.GameCore {
    public class AudioAssistant : MonoBehaviourAssistant<AudioAssistant> {
        public const string musicVolumeKey = "MusicVolume";
        public const string sfxVolumeKey = "SFXVolume";

        void Awake() {
            if (!PlayerPrefs.HasKey(musicVolumeKey)) PlayerPrefs.SetFloat(musicVolumeKey, 1f);
            if (!PlayerPrefs.HasKey(sfxVolumeKey)) PlayerPrefs.SetFloat(sfxVolumeKey, 1f);
        }

        public static void Shot(string clip) {
            if (PlayerPrefs.GetFloat(sfxVolumeKey, 1f) <= 0f) return;
            Debug.Log("Sound: " + clip);
        }

        public void ChangeSFXVolume(float volume) {
            PlayerPrefs.SetFloat(sfxVolumeKey, Mathf.Clamp01(volume));
            PlayerPrefs.Save();
        }

        public void ChangeMusicVolume(float volume) {
            PlayerPrefs.SetFloat(musicVolumeKey, Mathf.Clamp01(volume));
            PlayerPrefs.Save();
        }
    }
}
