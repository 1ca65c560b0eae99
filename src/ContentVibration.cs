/*
 * Plays named vibrations for this object. Clips are set in the inspector as name and duration
 * pairs, copied into a lookup in Awake, and Shot vibrates for the matching duration. GetClipNames
 * lists the sound names offered by ISounded components on the same object, sorted and without
 * repeats.
 */
using UnityEngine;
using System.Collections.Generic;
using Solsalor.GameCore;
using System.Linq;
using System;

[RequireComponent(typeof(ContentSound))]
public class ContentVibration : MonoBehaviour {
    [Serializable]
    public class VibroClip {
        public string name;
        public long duration;
        public VibroClip(string _name) {
            name = _name;
        }
        /// <summary>
        /// Clips compare by name alone, so two clips with one name but different durations count as
        /// equal.
        /// </summary>
        public static bool operator ==(VibroClip a, VibroClip b) => a.Equals(b);
        public static bool operator !=(VibroClip a, VibroClip b) => !a.Equals(b);
        public override bool Equals(object obj) {
            if (obj == null || !(obj is VibroClip))
                return false;
            return name == ((VibroClip) obj).name;
        }
        public override int GetHashCode() => base.GetHashCode();
    }
    public List<VibroClip> clips = new List<VibroClip>();

    Dictionary<string, long> _clips = new Dictionary<string, long>();

    void Awake() {
        // The lookup is built once, so later edits to clips are not seen, and ToDictionary throws
        // if two clips share a name.
        _clips = clips.ToDictionary(x => x.name, x => x.duration);
    }

    public void Shot(string name) {
        // Unknown names do nothing.
        if (_clips.ContainsKey(name))
            Vibration.main.Vibrate(_clips[name]);
    }

    public List<string> GetClipNames() {
        List<string> names = new List<string>();

        foreach (var c in GetComponents<Component>())
            if (c is ISounded)
                names.AddRange((c as ISounded).GetSoundNames().Collect().ToList());

        names.Sort();

        return names.Distinct().ToList();
    }
}
