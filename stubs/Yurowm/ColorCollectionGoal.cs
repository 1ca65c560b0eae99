// Replacement for the match-3 framework's ColorCollectionGoal: collect a number of chips of each of
// some colours (<goal name="ColorCollectionGoal" Red="5" Blue="4"/>, the level's colours, masked for
// the session), one HUD counter a colour. A chip counts when it is destroyed; with a collection
// effect, when the effect reaches its colour's counter.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class ColorCollectionGoal : ILevelGoal {
        // A TargetCounter (a TargetCounterColor shows the colour) and the effect that flies to it.
        public TargetCounter counter;
        public CollectionEffect collectionEffect;

        public Dictionary<ItemColor, int> colorTarget = new Dictionary<ItemColor, int>();
        public Dictionary<ItemColor, TargetCounter> colorCounters = new Dictionary<ItemColor, TargetCounter>();

        public override void Setup(SessionInfo session, LevelGoalInfo info) {
            base.Setup(session, info);
            colorTarget.Clear();
            foreach (LevelParameter p in info.parameters)
                if (System.Enum.TryParse(p.name, out ItemColor color) && ItemColorUtils.IsPhysicalColor(color))
                    colorTarget[session.MaskColor(color)] = p.Int;
            Project.onSlotContentPrepareToDestroy.AddListener(OnSlotContentPrepareToDestroy);
        }

        public override void OnKill() {
            Project.onSlotContentPrepareToDestroy.RemoveListener(OnSlotContentPrepareToDestroy);
            foreach (TargetCounter c in colorCounters.Values)
                if (c) Destroy(c.gameObject);
            colorCounters.Clear();
            base.OnKill();
        }

        protected virtual void OnSlotContentPrepareToDestroy(ISlotContent content) {
            if (!(content is IChip) || !(content is IColored colored)) return;
            ItemColor color = colored.color;
            if (colorTarget.Get(color) <= 0) return;
            TargetCounter c = colorCounters.Get(color);
            if (collectionEffect && c) {
                CollectionEffect effect = Content.Emit(collectionEffect);
                effect.transform.SetParent(FieldAssistant.main.sceneFolder);
                effect.transform.Reset();
                effect.transform.position = content.transform.position;
                effect.SetItem(content, color);
                effect.SetTarget(c.nodeTarget ? c.nodeTarget : c.transform);
                effect.Repaint(color);
                effect.onReach += () => {
                    colorTarget[color]--;
                    Control();
                };
                effect.Play();
            } else {
                colorTarget[color]--;
                Control();
            }
        }

        public void Control() {
            ForceUpdateCounters();
        }

        public override bool IsComplete() {
            return colorTarget.Values.All(v => v <= 0);
        }

        public override int GetAssess(Slot slot) {
            return colorTarget.Get(slot.color) > 0 ? 10 : 0;
        }

        TargetCounter NewCounter(ItemColor color) {
            if (!counter) return null;
            TargetCounter c = Content.GetPrefab<TargetCounter>(counter.name) ? Content.GetItem<TargetCounter>(counter.name) : Instantiate(counter);
            c.name = counter.name;
            if (c is TargetCounterColor colored) colored.color = color;
            SimpleChip chip = Content.GetPrefab<SimpleChip>();
            if (chip) c.SetIcon(chip.GetContentIcon(color));
            return c;
        }

        public override List<TargetCounter> GetCurrentCounters(SessionInfo session) {
            foreach (TargetCounter c in colorCounters.Values)
                if (c) Destroy(c.gameObject);
            colorCounters.Clear();
            foreach (ItemColor color in colorTarget.Keys) {
                TargetCounter c = NewCounter(color);
                if (c) colorCounters[color] = c;
            }
            return colorCounters.Values.ToList();
        }

        public override List<TargetCounter> GetPreviewCounters(ILevelGoal goal, LevelDesign design, LevelGoalInfo info, PreviewType type) {
            List<TargetCounter> result = new List<TargetCounter>();
            foreach (LevelParameter p in info.parameters) {
                if (!System.Enum.TryParse(p.name, out ItemColor color) || !ItemColorUtils.IsPhysicalColor(color)) continue;
                TargetCounter c = NewCounter(color);
                if (!c) continue;
                int left = goal is ColorCollectionGoal g ? g.colorTarget.Get(g.session.MaskColor(color)) : p.Int;
                if (type == PreviewType.Complete || (type == PreviewType.Current && left <= 0)) c.Complete();
                else c.ShowValue((type == PreviewType.Target ? p.Int : left).ToString());
                result.Add(c);
            }
            return result;
        }

        protected override void UpdateCounter(TargetCounter counter) {
            foreach (var pair in colorCounters)
                if (pair.Value == counter) {
                    if (colorTarget.Get(pair.Key) > 0) counter.ShowValue(colorTarget[pair.Key].ToString());
                    else counter.Complete();
                }
        }

        public override ISlotContent GetFailedTarget() {
            return ILiveContent.GetAll<IChip>(c => c.slot && !c.destroying && c is IColored col && colorTarget.Get(col.color) > 0).FirstOrDefault();
        }
    }
}
