// Replacement for the match-3 framework's FloodGoal: a flooded level. Water covers the rows under
// Count; the player saves a number of life buoys (<goal name="FloodGoal" water="3" count="4"
// [target="LifeBuoyChip"] [skipLifeBuoy="true"]/>), which a reaction drops above the water line.
using System.Collections.Generic;
using UnityEngine;

namespace Yurowm.GameCore {
    public class FloodGoal : ILevelGoal {
        public static bool isActiveGoal { get; private set; }
        public static bool isSkipCreateLifeBuoy { get; private set; }
        // The water line: the first row above the water.
        public static int Count { get; private set; }

        static FloodGoal() {
            EngineLoop.onReset += () => {
                isActiveGoal = isSkipCreateLifeBuoy = false;
                Count = 0;
            };
        }

        public TargetCounter counter;
        public string target = "LifeBuoyChip";

        int remain;
        TargetCounter _counter;

        public override void Setup(SessionInfo session, LevelGoalInfo info) {
            base.Setup(session, info);
            if (info.HasParameter("target")) target = info["target"].Text;
            remain = info["count"].Int;
            Count = info["water"].Int;
            isSkipCreateLifeBuoy = info["skipLifeBuoy"].Bool;
            isActiveGoal = true;
            Project.onSlotContentPrepareToDestroy.AddListener(OnSlotContentPrepareToDestroy);
        }

        public override void OnKill() {
            Project.onSlotContentPrepareToDestroy.RemoveListener(OnSlotContentPrepareToDestroy);
            isActiveGoal = false;
            isSkipCreateLifeBuoy = false;
            Count = 0;
            if (_counter) Destroy(_counter.gameObject);
            base.OnKill();
        }

        void OnSlotContentPrepareToDestroy(ISlotContent content) {
            ILiveContent kind = content.original ? content.original : content;
            if (kind.name != target || remain <= 0) return;
            remain--;
            ForceUpdateCounters();
        }

        public int GetRemainCount() {
            return remain;
        }

        public override bool IsComplete() {
            return remain <= 0;
        }

        public override List<TargetCounter> GetCurrentCounters(SessionInfo session) {
            if (_counter) Destroy(_counter.gameObject);
            _counter = counter ? Instantiate(counter) : null;
            if (_counter) _counter.name = counter.name;
            return _counter ? new List<TargetCounter> { _counter } : new List<TargetCounter>();
        }

        protected override void UpdateCounter(TargetCounter counter) {
            if (remain > 0) counter.ShowValue(remain.ToString());
            else counter.Complete();
        }
    }
}
