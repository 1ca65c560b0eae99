// Replacement for the match-3 framework's Project: the scene's settings (version, version URL,
// daily quest hour, slot offset) and the static events that the scripts listen to and raise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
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

        // The listeners there when the last session began to set up: added outside it, they stay
        // after it.
        static readonly List<Delegate> kept = new List<Delegate>();

        static IList[] Listeners() {
            return new IList[] { onMySessionStart.calls, onLevelStart.calls, onLevelEnd.calls, onLevelClose.calls, onMySessionQuit.calls,
                onStartWaitingNextMove.calls, OnMyShuffle.calls, onMoveCountChange.calls, onScoreChanged.calls, onLevelComplete.calls,
                onLevelFailed.calls, onStackCountChanged.calls, onMyPreClearDelegates.calls, onSlotContentPrepareToDestroy.calls,
                onPlayingModeChanged.calls, onHitSolution.calls };
        }

        // A session begins to set up: the listeners there now stay after it (LevelAssistant's bot).
        public static void KeepListeners() {
            kept.Clear();
            foreach (IList calls in Listeners()) kept.AddRange(calls.Cast<Delegate>());
        }

        // Drops the listeners that a session added (its pieces'), after telling those that want to
        // know first.
        public static void ClearDelegates() {
            onMyPreClearDelegates.Invoke();
            foreach (IList calls in Listeners())
                for (int i = calls.Count - 1; i >= 0; i--)
                    if (!kept.Contains((Delegate) calls[i])) calls.RemoveAt(i);
        }
    }
}
