// Replacement for the match-3 framework's CollectionGoal: collect a number of pieces of one kind
// (<goal name="CollectionGoal" target="SimpleChip" [color="Red"] count="15"/>), or, with no count,
// clear every such piece from the board. A piece counts when it is destroyed; with a collection
// effect it counts when the effect reaches the goal's counter.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class CollectionGoal : ILevelGoal {
        public const int ChangeIndexInfinity = int.MaxValue;

        // The kind of piece to collect (a Content prefab); the level's "target" names another.
        public ISlotContent target;
        // The HUD counter prefab and the effect that flies from a collected piece to it.
        public TargetCounter counter;
        public CollectionEffect collectionEffect;
        public string targetCount_parameter = "count";
        public bool toDestroyAllTargets;

        [NonSerialized] public ItemColor targetColor = ItemColor.Unknown;
        [NonSerialized] public int count;
        [NonSerialized] public bool isComplete;
        [NonSerialized] public TargetCounter _counter;
        [NonSerialized] public int _ChangeDeepIndex;

        public Func<ISlotContent, bool> CheckTargets;

        public CollectionGoal() {
            CheckTargets = IsLiveTarget;
        }

        public override void Setup(SessionInfo session, LevelGoalInfo info) {
            base.Setup(session, info);
            if (info.HasParameter("target")) {
                ISlotContent t = Content.GetPrefab<ISlotContent>(info["target"].Text);
                if (t) target = t;
                else Debug.LogError("CollectionGoal: no target '" + info["target"].Text + "'");
            }
            targetColor = info.HasParameter("color") ? session.MaskColor(info["color"].ItemColor) : ItemColor.Unknown;
            if (info.HasParameter(targetCount_parameter)) count = info[targetCount_parameter].Int;
            else toDestroyAllTargets = true;
            isComplete = false;
            _counter = null;
            Project.onSlotContentPrepareToDestroy.AddListener(OnSlotContentPrepareToDestroy);
        }

        public override void OnKill() {
            Project.onSlotContentPrepareToDestroy.RemoveListener(OnSlotContentPrepareToDestroy);
            if (_counter) Destroy(_counter.gameObject);
            _counter = null;
            base.OnKill();
        }

        // A piece still on the board and, when the goal has a colour, of that colour (the kind is
        // the reference that it is looked up with).
        bool IsLiveTarget(ISlotContent content) {
            if (!content || content.destroying || !content.isActiveContent) return false;
            if (ItemColorUtils.IsPhysicalColor(targetColor))
                return content is IColored colored && colored.color == targetColor;
            return true;
        }

        // Of the target's kind (emitted from it, or of its name) and colour.
        bool IsTarget(ISlotContent content) {
            if (!content || !target) return false;
            ILiveContent kind = content.original ? content.original : content;
            if (kind != target && kind.name != target.name) return false;
            return !ItemColorUtils.IsPhysicalColor(targetColor) || (content is IColored colored && colored.color == targetColor);
        }

        protected virtual void OnSlotContentPrepareToDestroy(ISlotContent content) {
            if (!toDestroyAllTargets && count <= 0) return;
            if (!IsTarget(content)) return;
            if (collectionEffect && _counter) {
                CollectionEffect effect = Content.Emit(collectionEffect);
                effect.transform.SetParent(FieldAssistant.main.sceneFolder);
                effect.transform.Reset();
                effect.transform.position = content.transform.position;
                ItemColor color = content is IColored colored ? colored.color : ItemColor.Unknown;
                effect.SetItem(content, color);
                effect.SetTarget(_counter.nodeTarget ? _counter.nodeTarget : _counter.transform);
                effect.onReach += () => {
                    count--;
                    Control();
                };
                effect.Play();
            } else {
                count--;
                Control();
            }
        }

        public void AddCount(int value) {
            count += value;
            Control();
        }

        // Brings the goal's state and counters up to date.
        public void Control() {
            IsComplete();
            ForceUpdateCounters();
        }

        public override bool IsComplete() {
            if (toDestroyAllTargets) isComplete = !ILiveContent.Contains(CheckTargets, target);
            else isComplete = count <= 0;
            return isComplete;
        }

        public override bool IsFailed() {
            return false;
        }

        public override int GetAssess(Slot slot) {
            if (isComplete) return 0;
            return slot.Content().Count(c => IsTarget(c)) * 10;
        }

        TargetCounter NewCounter() {
            if (!counter) return null;
            TargetCounter c = Content.GetPrefab<TargetCounter>(counter.name) ? Content.GetItem<TargetCounter>(counter.name) : Instantiate(counter);
            c.name = counter.name;
            if (c is TargetCounterColor colored && ItemColorUtils.IsPhysicalColor(targetColor)) colored.color = targetColor;
            if (target) c.SetIcon(target.GetContentIcon(targetColor));
            return c;
        }

        public override List<TargetCounter> GetCurrentCounters(SessionInfo session) {
            if (_counter) Destroy(_counter.gameObject);
            _counter = NewCounter();
            return _counter ? new List<TargetCounter> { _counter } : new List<TargetCounter>();
        }

        public override List<TargetCounter> GetPreviewCounters(ILevelGoal goal, LevelDesign design, LevelGoalInfo info, PreviewType type) {
            TargetCounter c = NewCounter();
            if (!c) return new List<TargetCounter>();
            switch (type) {
                case PreviewType.Complete: c.Complete(); break;
                case PreviewType.Current: (goal as CollectionGoal)?.ShowValue(c); break;
                case PreviewType.Target: c.ShowValue(info[targetCount_parameter].Int.ToString()); break;
            }
            return new List<TargetCounter> { c };
        }

        protected override void UpdateCounter(TargetCounter counter) {
            ShowValue(counter);
        }

        public virtual void ShowValue(TargetCounter counter) {
            int left = toDestroyAllTargets ? ILiveContent.Count(CheckTargets, target) : count;
            if (left > 0) counter.ShowValue(left.ToString());
            else counter.Complete();
        }

        // The lowest and highest rows that the piece takes.
        public int GetMinSlotPosition(ISlotContent content) {
            return content && content.slot ? content.slot.position.y : int.MaxValue;
        }

        public int GetMaxSlotPosition(ISlotContent content) {
            return content && content.slot ? content.slot.position.y : int.MinValue;
        }

        // A row in the upper half of the deep view.
        public bool IsUpperArea(int row) {
            return row > SessionInfo.current.deepIndex + HalfHeight;
        }

        // On a deep level: when none of the pieces still wanted is in view and some are below it,
        // the view moves down until the highest of them is MoveThreshold rows over its bottom;
        // ChangeIndexInfinity when none is left.
        public override int ChangeDeepIndex() {
            SessionInfo s = session ?? SessionInfo.current;
            if (s == null || !s.design.deep || !target) return _ChangeDeepIndex = 0;
            List<ISlotContent> targets = ILiveContent.GetAll(c => c.slot && CheckTargets(c), target);
            if (targets.Count == 0) return _ChangeDeepIndex = ChangeIndexInfinity;
            if (targets.Any(c => c.slot.position.y >= s.activeArea.down && c.slot.position.y <= s.activeArea.up)) return _ChangeDeepIndex = 0;
            List<int> below = targets.Select(c => c.slot.position.y).Where(y => y < s.activeArea.down).ToList();
            if (below.Count == 0) return _ChangeDeepIndex = 0;
            return _ChangeDeepIndex = below.Max() - MoveThreshold - s.deepIndex;
        }

        public override ISlotContent GetFailedTarget() {
            return ILiveContent.GetAll(c => c.slot && CheckTargets(c), target).FirstOrDefault();
        }
    }
}
