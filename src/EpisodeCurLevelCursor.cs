using System.Collections;
using UnityEngine;
using DG.Tweening;
using Yurowm.GameCore;

/// <summary>
/// The marker on the episode map that shows the level the player is at; it moves to a level's
/// button and can open that level's popup when it arrives.
/// </summary>
public class EpisodeCurLevelCursor : MonoBehaviourAssistant<EpisodeCurLevelCursor> {
    public float moveTime = 0.5f;
    public int level;

    public void SetCursor(int level, bool tween) {
        this.level = level;
        LevelAssistant.LastEpisodeLevel = level;
        LevelButton button = LevelButton.all.Find(b => b.level == level);
        if (!button) return;
        transform.DOKill();
        if (tween) transform.DOMove(button.transform.position, moveTime);
        else transform.position = button.transform.position;
    }

    public void MovingCursorNPopup(int level, bool showPopup) {
        StopAllCoroutines();
        SetCursor(level, true);
        if (showPopup) StartCoroutine(IPopup(level));
    }

    IEnumerator IPopup(int level) {
        yield return new WaitForSeconds(moveTime);
        LevelAssistant.SelectDesign(level);
    }
}
