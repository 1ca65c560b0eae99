using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// The episode map's background: it shows the picture of the episode that holds the level in view.
/// </summary>
public class MapBackgroundSpawner : MonoBehaviour {
    static MapBackgroundSpawner main;

    public SpriteRenderer background;
    public List<Sprite> episodeBackgrounds = new List<Sprite>();

    void Awake() {
        main = this;
    }

    public static void OnChangeLevel(int level) {
        if (!main || main.episodeBackgrounds.Count == 0) return;
        int order = LevelMapAssistant.main.GetLocationOrder(level);
        main.background.sprite = main.episodeBackgrounds[order % main.episodeBackgrounds.Count];
    }
}
