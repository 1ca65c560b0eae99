// Replacement for the match-3 framework's LevelRule: the prefab of a way to play (click, swap,
// chain). A session instantiates it; Run builds the field and plays it; Complete and Fail end it
// and show the rule's result page.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    // A named bonus that a rule can award (a caption with its score and sound).
    [System.Serializable]
    public class ScoreBonus {
        public string name;
        public int score;
        public string text;
        public string clip;
    }

    public abstract class LevelRule : MonoBehaviour {
        // The pages shown at the end (serialized on the rule prefab).
        public string completePage = "YouWin";
        public string failPage = "YouLose";
        public float endDelay = 0.5f;
        public List<ScoreBonus> scoreBonus = new List<ScoreBonus>();

        [System.NonSerialized] public SessionInfo session;
        public int matchDate { get; set; }
        public bool requireAddMatchReaction { get; set; }
        public bool targetIsReached;
        public bool isFailedAnimation { get; set; }
        public bool isBuyExtraResource;
        public bool isShowAdsExtraResource;

        PlayingMode mode = PlayingMode.PreLevel;

        public PlayingMode GetMode() { return mode; }

        protected void SetMode(PlayingMode m) {
            if (mode == m) return;
            mode = m;
            Project.onPlayingModeChanged.Invoke(m);
        }

        public virtual void Initialize(SessionInfo session) {
            this.session = session;
            matchDate = 0;
            targetIsReached = false;
            mode = PlayingMode.PreLevel;
        }

        public void Run() {
            StopAllCoroutines();
            StartCoroutine(Logic());
        }

        IEnumerator Logic() {
            session.isPlaying = true;
            SetMode(PlayingMode.PreLevel);
            FieldAssistant.main.CreateField(session);
            UIAssistant.main.ShowPage("Field");
            Project.onMySessionStart.Invoke();
            Project.onLevelStart.Invoke();
            yield return null;
            yield return StartCoroutine(Gameplay());
        }

        // The play itself, until Complete or Fail; the rule decides what a move is.
        protected abstract IEnumerator Gameplay();

        // The player's move is over: the match reactions run once more before the next move.
        public virtual void JustMatchReaction() {
            requireAddMatchReaction = true;
        }

        // Waiting for the player's move.
        protected void WaitForMove() {
            SetMode(PlayingMode.Wait);
            Project.onStartWaitingNextMove.Invoke();
        }

        // Lets the board settle: chips fall and generators refill until nothing moves, waiting for
        // the effects that hold gravity back.
        public IEnumerator Gravity() {
            SetMode(PlayingMode.Gravity);
            while (true) {
                ISlotContent.gravityLockers.RemoveAll(x => x == null || (x is Object o && !o));
                while (ISlotContent.gravityLockers.Count > 0) {
                    yield return null;
                    ISlotContent.gravityLockers.RemoveAll(x => x == null || (x is Object o && !o));
                }
                bool moved = FieldAssistant.main.GravityStep(session);
                yield return StartCoroutine(FieldAssistant.main.Falling());
                if (!moved) break;
            }
        }

        public void Complete() {
            if (mode == PlayingMode.Complete || mode == PlayingMode.Failed) return;
            targetIsReached = true;
            StopAllCoroutines();
            StartCoroutine(CompleteRoutine());
        }

        IEnumerator CompleteRoutine() {
            SetMode(PlayingMode.Bonus);
            yield return StartCoroutine(Bonus());
            SetMode(PlayingMode.Complete);
            Project.onLevelComplete.Invoke();
            yield return new WaitForSeconds(endDelay);
            if (!string.IsNullOrEmpty(completePage)) UIAssistant.main.ShowPage(completePage);
        }

        // What remains of the moves turns into score (rules may play bombs instead).
        protected virtual IEnumerator Bonus() {
            yield break;
        }

        public void Fail() {
            if (mode == PlayingMode.Complete || mode == PlayingMode.Failed) return;
            StopAllCoroutines();
            StartCoroutine(FailRoutine());
        }

        IEnumerator FailRoutine() {
            SetMode(PlayingMode.Failed);
            while (isFailedAnimation) yield return null;
            Project.onLevelFailed.Invoke();
            yield return new WaitForSeconds(endDelay);
            if (!string.IsNullOrEmpty(failPage)) UIAssistant.main.ShowPage(failPage);
        }
    }
}
