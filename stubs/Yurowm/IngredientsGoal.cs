// Replacement for the match-3 framework's IngredientsGoal: bring a number of ingredients
// (IngredientChip, placed by the level) down to the exits (<goal name="IngredientsGoal" count="2"/>).
// An ingredient counts when it leaves the board from an exit.
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class IngredientsGoal : ILevelGoal {
        // An ingredients goal is in play.
        public static bool IsActive { get; private set; }

        static IngredientsGoal() {
            EngineLoop.onReset += () => IsActive = false;
        }

        public TargetCounter counter;

        int remain;
        TargetCounter _counter;

        public override void Setup(SessionInfo session, LevelGoalInfo info) {
            base.Setup(session, info);
            remain = info["count"].Int;
            IsActive = true;
        }

        public override void OnKill() {
            IsActive = false;
            if (_counter) Destroy(_counter.gameObject);
            base.OnKill();
        }

        public void Collect() {
            if (remain <= 0) return;
            remain--;
            ForceUpdateCounters();
        }

        public override bool IsComplete() {
            return remain <= 0;
        }

        public override List<TargetCounter> GetCurrentCounters(SessionInfo session) {
            if (_counter) Destroy(_counter.gameObject);
            _counter = counter ? Instantiate(counter) : null;
            if (!_counter) return new List<TargetCounter>();
            _counter.name = counter.name;
            IngredientChip ingredient = Content.GetPrefab<IngredientChip>();
            if (ingredient) _counter.SetIcon(ingredient.GetContentIcon(ItemColor.Unknown));
            return new List<TargetCounter> { _counter };
        }

        protected override void UpdateCounter(TargetCounter counter) {
            if (remain > 0) counter.ShowValue(remain.ToString());
            else counter.Complete();
        }
    }
}
