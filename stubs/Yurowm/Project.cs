// Replacement for the match-3 framework's Project: the scene's settings (version, version URL,
// daily quest hour, slot offset) and the static events that the scripts listen to and raise.
using UnityEngine;
using UnityEngine.Events;

namespace Yurowm.GameCore {
    public class Project : MonoBehaviourAssistant<Project> {
        public int gameVersion = 1;
        public string gameVersionUrl = "";
        public int dailyQuestStartHour;
        public float slot_offset = 1f;

        // The seed that the next level's board is built with.
        public static int randomSeed { get; set; }

        public static UnityEvent onMySessionStart = new UnityEvent();
        public static UnityEvent onLevelStart = new UnityEvent();
        public static UnityEvent onLevelEnd = new UnityEvent();
        public static UnityEvent onLevelClose = new UnityEvent();
        public static UnityEvent onMySessionQuit = new UnityEvent();
        public static UnityEvent onStartWaitingNextMove = new UnityEvent();
        public static UnityEvent OnMyShuffle = new UnityEvent();
        public static UnityEvent onMoveCountChange = new UnityEvent();
        public static UnityEvent onScoreChanged = new UnityEvent();
        public static UnityEvent onLevelComplete = new UnityEvent();
        public static UnityEvent onLevelFailed = new UnityEvent();
        public static UnityEvent onStackCountChanged = new UnityEvent();
        public static UnityEvent onMyPreClearDelegates = new UnityEvent();
        public static Event<ISlotContent> onSlotContentPrepareToDestroy = new Event<ISlotContent>();
        public static Event<PlayingMode> onPlayingModeChanged = new Event<PlayingMode>();
        public static Event<HitContext> onHitSolution = new Event<HitContext>();

        // Drops every listener of a session, after telling those that want to know first.
        public static void ClearDelegates() {
            onMyPreClearDelegates.Invoke();
            foreach (var e in new UnityEventBase<UnityAction>[] { onMySessionStart, onLevelStart, onLevelEnd, onLevelClose, onMySessionQuit,
                onStartWaitingNextMove, OnMyShuffle, onMoveCountChange, onScoreChanged, onLevelComplete, onLevelFailed, onStackCountChanged,
                onMyPreClearDelegates })
                e.RemoveAllListeners();
            onSlotContentPrepareToDestroy.RemoveAllListeners();
            onPlayingModeChanged.RemoveAllListeners();
            onHitSolution.RemoveAllListeners();
        }
    }
}
