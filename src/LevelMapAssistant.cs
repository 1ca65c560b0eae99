using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

/// <summary>
/// The episodes (locations) of each episode mode's map: runs of levelsPerEpisode levels over the
/// mode's level files, with their state and collected stars, and the episode in focus.
/// </summary>
public class LevelMapAssistant : MonoBehaviourAssistant<LevelMapAssistant> {
    public class LocationInfo {
        public int firstLevel;
        public int lastLevel;
    }

    public int levelsPerEpisode = 20;
    public List<GameObject> episodeIcons = new List<GameObject>();
    // The board backgrounds, one an episode in order (the last serves the episodes past the list).
    public List<MyFieldBGItem> fieldBGs = new List<MyFieldBGItem>();
    public float mapSize = 1080f;
    public int focusedEpisodeIndex;

    /// <summary>
    /// The episodes of each level mode.
    /// </summary>
    public Dictionary<LevelAssistant.MyLevelMode, List<EpisodeInfo>> lepisodeInfos = new Dictionary<LevelAssistant.MyLevelMode, List<EpisodeInfo>>();

    void Awake() {
        foreach (LevelAssistant.MyLevelMode mode in System.Enum.GetValues(typeof(LevelAssistant.MyLevelMode)))
            lepisodeInfos[mode] = GetEpisodes(mode);
    }

    List<EpisodeInfo> GetEpisodes(LevelAssistant.MyLevelMode mode) {
        int maxLevel = 0;
        foreach (TextAsset asset in Resources.LoadAll<TextAsset>(mode.ToString())) {
            string name = asset.name;
            int number = int.Parse(name.Substring(name.IndexOf(LevelAssistant.LevelNumberFilePrefix) + LevelAssistant.LevelNumberFilePrefix.Length));
            maxLevel = Mathf.Max(maxLevel, number);
        }
        List<EpisodeInfo> episodes = new List<EpisodeInfo>();
        for (int first = 1; first <= maxLevel; first += levelsPerEpisode) {
            EpisodeInfo episode = new EpisodeInfo();
            episode.order = episodes.Count;
            episode.startLevelNumber = first;
            episode.endLevelNumber = Mathf.Min(first + levelsPerEpisode - 1, maxLevel);
            episode.levelCount = episode.endLevelNumber - first + 1;
            if (episodeIcons.Count > 0) episode.iconPrefab = episodeIcons[episode.order % episodeIcons.Count];
            episodes.Add(episode);
        }
        return episodes;
    }

    /// <summary>
    /// An episode is cleared when its last level has a score, current when it holds the first
    /// unscored level, locked otherwise.
    /// </summary>
    public void UpdateEpisodeGroupState() {
        foreach (EpisodeInfo episode in lepisodeInfos[LevelAssistant.curEpisodeMode]) {
            episode.collectStars = 0;
            for (int level = episode.startLevelNumber; level <= episode.endLevelNumber; level++)
                episode.collectStars += MyScoreStarFromMemory.HowManyStars(level);
            if (CurrentUser.main.GetScore(episode.endLevelNumber) > 0) episode.mode = EpisodeInfo.Mode.Cleared;
            else if (episode.startLevelNumber == 1 || CurrentUser.main.GetScore(episode.startLevelNumber - 1) > 0) episode.mode = EpisodeInfo.Mode.Current;
            else episode.mode = EpisodeInfo.Mode.Locked;
        }
    }

    public void SetForcusedEpisodeOrder(int level) {
        focusedEpisodeIndex = GetLocationOrder(level);
    }

    /// <summary>
    /// The order of the episode that holds the level; levels past the last episode belong to it.
    /// </summary>
    public int GetLocationOrder(int level) {
        List<EpisodeInfo> episodes = lepisodeInfos[LevelAssistant.curEpisodeMode];
        int order = episodes.FindIndex(e => level >= e.startLevelNumber && level <= e.endLevelNumber);
        return order >= 0 ? order : Mathf.Max(0, episodes.Count - 1);
    }

    public LocationInfo GetLocationInfo(int order) {
        EpisodeInfo episode = lepisodeInfos[LevelAssistant.curEpisodeMode][order];
        return new LocationInfo { firstLevel = episode.startLevelNumber, lastLevel = episode.endLevelNumber };
    }

    public int GetMaxLocationOrder() {
        return lepisodeInfos[LevelAssistant.curEpisodeMode].Count - 1;
    }

    /// <summary>
    /// A new copy of the board background of the level's episode, its order set to the episode's;
    /// a blank one when the scene has none.
    /// </summary>
    public MyFieldBGItem CreateNewFieldBGByLevelNumber(int level) {
        int order = GetLocationOrder(level);
        MyFieldBGItem item;
        if (fieldBGs.Count > 0) {
            MyFieldBGItem prefab = fieldBGs.Find(x => x && x.order == order) ?? fieldBGs[Mathf.Min(order, fieldBGs.Count - 1)];
            item = Instantiate(prefab);
            item.name = prefab.name;
        } else
            item = new GameObject("FieldBG").AddComponent<MyFieldBGItem>();
        item.order = order;
        return item;
    }
}
