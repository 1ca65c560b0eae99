// Replacement for the match-3 framework's IngredientChip: a chip of no colour, which matches nothing
// and which spreading pieces and hoppers pass by. It is brought down to the exit of an ingredients
// level (IngredientsGoal): only on an exit (an IngredientHolder, or a piece that plays with the
// ingredients goal only) does a hit take it, and leaving the board there collects it.
using System;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class IngredientChip : IChip {
        // The match date of the last ingredient collected (the holders' reactions set it back before
        // they collect).
        public static int lastDestroyDate { get; set; }

        static IngredientChip() {
            EngineLoop.onReset += () => lastDestroyDate = 0;
        }

        bool collected;

        public override void Initialize() {
            base.Initialize();
            collected = false;
        }

        // Whether the chip stands on an exit; with collect it is taken off there at once. onCheck
        // gets the answer.
        public void CheckHolder(Action<bool> onCheck, bool collect) {
            bool onHolder = IsOnHolder();
            if (onHolder && collect) Hit(new HitContext(HitReason.Reaction, Side.None));
            onCheck?.Invoke(onHolder);
        }

        bool IsOnHolder() {
            if (!slot) return false;
            SessionInfo session = SessionInfo.current;
            return slot.Content().Any(c => c is IngredientHolder
                || (c is IGoalExclusive exclusive && session != null && session.GetGoals().Any(g => g is IngredientsGoal && exclusive.IsCompatibleWithGoal(g))));
        }

        public override int Hit(HitContext context, bool isForceDestroy = false) {
            if (!IsOnHolder()) return 0;
            collected = true;
            return base.Hit(context, isForceDestroy);
        }

        public override void OnKill() {
            if (collected || IsOnHolder()) {
                collected = false;
                if (SessionInfo.current != null && SessionInfo.current.rule) lastDestroyDate = SessionInfo.current.rule.matchDate;
                foreach (IngredientsGoal goal in GetAll<IngredientsGoal>()) goal.Collect();
            }
            base.OnKill();
        }
    }
}
