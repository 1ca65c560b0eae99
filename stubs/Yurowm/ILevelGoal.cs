// Replacement for the match-3 framework's ILevelGoal, LevelGoalInfo and PreviewType: a goal of a level
// is live content emitted from a Content prefab named in the level file (<goal name="..." key="value"/>),
// set up from that data. It shows its progress on TargetCounters (the HUD's TargetPanel asks for them)
// and tells the rule whether it is reached or lost.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public enum PreviewType {
        Complete,
        Current,
        Target
    }

    // The level data of one goal.
    public class LevelGoalInfo : SlotContent {
        public LevelGoalInfo() { }

        public LevelGoalInfo(string name) : base(name) { }

        public static new LevelGoalInfo Deserialize(XElement x) {
            SlotContent c = SlotContent.Deserialize(x);
            return new LevelGoalInfo(c.name) { parameters = c.parameters };
        }
    }

    public abstract class ILevelGoal : ILiveContent {
        // Deep levels show DHeight rows at a time; the view moves once the goal's pieces come within
        // MoveThreshold rows of its bottom.
        public static int DHeight = 9;
        public static int HalfHeight { get { return DHeight / 2; } }
        public static int MoveThreshold = 2;

        // A row under the water line of a flood level.
        public static bool IsUnderWater(int row) {
            return FloodGoal.isActiveGoal && row < FloodGoal.Count;
        }

        [System.NonSerialized] public SessionInfo session;
        [System.NonSerialized] public LevelGoalInfo info;
        protected readonly List<TargetCounter> subscribers = new List<TargetCounter>();

        public virtual void Setup(SessionInfo session, LevelGoalInfo info) {
            this.session = session;
            this.info = info;
        }

        public override void OnKill() {
            subscribers.Clear();
            base.OnKill();
        }

        public abstract bool IsComplete();

        public virtual bool IsFailed() {
            return false;
        }

        // The counters of the HUD for this goal, made from the goal's counter prefab.
        public abstract List<TargetCounter> GetCurrentCounters(SessionInfo session);

        // The counters that the level-selected popup shows before the level is played.
        public virtual List<TargetCounter> GetPreviewCounters(ILevelGoal goal, LevelDesign design, LevelGoalInfo info, PreviewType type) {
            return new List<TargetCounter>();
        }

        public void SubsribeToUpdate(TargetCounter counter) {
            if (counter && !subscribers.Contains(counter)) subscribers.Add(counter);
        }

        public void ForceUpdateCounters() {
            subscribers.RemoveAll(c => !c);
            foreach (TargetCounter counter in subscribers.ToList()) UpdateCounter(counter);
        }

        protected abstract void UpdateCounter(TargetCounter counter);

        // How much hitting the slot helps this goal (the AI and boosters pick by it).
        public virtual int GetAssess(Slot slot) {
            return 0;
        }

        // Rows the deep view must move to keep the goal's pieces in sight (0: none).
        public virtual int ChangeDeepIndex() {
            return 0;
        }

        // A piece on the board that the goal still wanted, for the fail animation.
        public virtual ISlotContent GetFailedTarget() {
            return null;
        }
    }
}
