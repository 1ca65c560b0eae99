/*
 * Tracks a level goal for destroying slot contents that match any entry in targets. When a
 * matching content is about to be destroyed, it either sends a flying collection effect, whose
 * arrival decrements count, or decrements count at once. Either way it then calls Control. In
 * destroy-all mode, completion and the displayed value come from counting the live target contents
 * instead of count. ChangeDeepIndex derives how far the depth index should shift to bring target
 * contents into view, with separate rules while a flood goal is active.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MyCollectionGoal : CollectionGoal
{
    [ContentSelector(typeof(IDestroyable))]
    public List<ISlotContent> targets;

    protected override void OnSlotContentPrepareToDestroy(ISlotContent content)
    {
        // In counted mode, matches are ignored once count reaches zero. In destroy-all mode every
        // match is processed.
        if (!toDestroyAllTargets && count <= 0)
            return;

        // Find returns the matching target or null. Unity's object-to-bool conversion turns that
        // into a match test.
        if (targets.Find(x => x.EqualContent(content)))
        {
            if (collectionEffect)
            {
                var effect = Content.Emit<CollectionEffect>(collectionEffect);
                effect.transform.SetParent(MonoBehaviourAssistant<FieldAssistant>.main.sceneFolder);

                effect.transform.Reset();
                effect.transform.position = content.transform.position;

                // IMyBlockColored is checked second, so its color wins for content that implements
                // both interfaces.
                ItemColor color = ItemColor.Unknown;
                if (content is IColored)
                {
                    color = (content as IColored).color;
                }

                if (content is IMyBlockColored)
                {
                    color = (content as IMyBlockColored).color;
                }

                effect.SetItem(content, color);
                effect.SetTarget(_counter.nodeTarget);
                
                // The count drops only when the flying effect reaches the counter, so the counter
                // never falls ahead of the animation; pieces destroyed before the effects arrive
                // all pass the check above, so it stops at zero.
                effect.onReach += () =>
                {
                    if (count > 0)
                        count--;
                    Control();
                };
                
                effect.Play();
            }
            else
            {
                // Here the decrement is immediate. In counted mode the check above guarantees
                // count was positive on entry.
                count--;
                Control();
            }
        }
    }

    public override int GetAssess(Slot slot)
    {
        if (isComplete)
            return 0;

        // Each matching content scores 10, and the current content adds its destroyReward. For
        // example, two matches and a reward of 5 give 25.
        var rez = slot.Content().Count(c => targets.Find(x => x.EqualContent(c))) * 10;
        var curContent = slot.MyGetCurrentContent();

        if (!curContent)
            return rez;
        
        if (curContent.destroyable != null)
            rez += curContent.destroyable.destroyReward;
        
        return rez;
    }

    public override List<TargetCounter> GetPreviewCounters(ILevelGoal goal, LevelDesign design, LevelGoalInfo info, PreviewType type)
    {
        var targetCounter = Content.GetItem<TargetCounter>(counter.name);

        switch (type)
        {
            case PreviewType.Complete:
                targetCounter.Complete();
                break;
            
            case PreviewType.Current:
                (goal as CollectionGoal).ShowValue(targetCounter);
                break;
            
            case PreviewType.Target:
                if (toDestroyAllTargets)
                {
                    // Counts each design slot at most once when any of its contents shares a name
                    // with a target.
                    var c = design.slots.Count(x => x.content.FirstOrDefault(y => targets.Find(z => z.name == y.name)) != null);
                    targetCounter.ShowValue(c.ToString());
                }
                else
                    targetCounter.ShowValue(info[targetCount_parameter].Int.ToString());
                break;
        }

        return new List<TargetCounter>() { targetCounter };
    }

    public override bool IsComplete()
    {
        if (toDestroyAllTargets)
        {
            bool isComplete = true;

            for (int i = 0; i < targets.Count; i++)
            {
                // Any live content of any target keeps the goal incomplete. The loop stops at the
                // first one found.
                if (ILiveContent.Contains(CheckTargets, targets[i]))
                {
                    isComplete = false;
                    break;
                }
            }

            this.isComplete = isComplete;
        }
        else
            isComplete = count <= 0;

        return isComplete;
    }
    
    public override bool IsFailed() => false;

    public override void ShowValue(TargetCounter counter)
    {
        int _count = 0;
        if (toDestroyAllTargets)
        {
            for (int i = 0; i < targets.Count; i++)
                _count += ILiveContent.Count(CheckTargets, targets[i]);
        }
        else
            _count = count;

        // A value of zero or less is shown as completed.
        if (_count > 0)
            counter.ShowValue(_count.ToString());
        else counter.Complete();
    }

    public override int ChangeDeepIndex()
    {
        List<List<ISlotContent>> targetsd = new List<List<ISlotContent>>(); ;
        for (int i = 0; i < targets.Count; i++)
        {
            // Gathers the live contents for each target with nulls removed. The query below keeps
            // only active ones and is evaluated lazily.
            targetsd.Add(new List<ISlotContent>(ILiveContent.GetAll(null, targets[i]).Where(s => s != null)));            
        }
        var all = targetsd.Where(x =>x != null).SelectMany(x => x.Where(s => s != null && s.isActiveContent));

        int deep = 0;
        if (FloodGoal.isActiveGoal)
        {
            int minIndex = 0;
            // With a flood goal active, the reference content is the one with the smallest
            // GetMinSlotPosition.
            var minUpper = Utils.GetMin(all.Where(x=> x != null), t => GetMinSlotPosition(t));

            // With no active targets, it falls back to all targets, inactive ones included. If
            // there are none at all, the result is ChangeIndexInfinity.
            if (minUpper == null)
            {
                all = targetsd.Where(x =>x != null).SelectMany(x => x.Where(s => s != null));
                minUpper = Utils.GetMin(all.Where(x=> x != null), t => GetMinSlotPosition(t));
                if (minUpper == null)
                {
                    Debug.Log(this.name + "   _ChangeDeepIndex = ChangeIndexInfinity    1111   ");
                    return _ChangeDeepIndex = ChangeIndexInfinity;
                }
                else
                {
                    deep = GetMaxSlotPosition(minUpper);
                    minIndex = GetMinSlotPosition(minUpper);
                    // For example, with deepIndex 10, HalfHeight 4, DHeight 8 and deep 20, the
                    // check passes because 20 ≤ 22, and the shift is 20 - 10 - 4 = 6.
                    if (ILevelGoal.IsUnderWater(SessionInfo.current.deepIndex + ILevelGoal.HalfHeight) && deep <= SessionInfo.current.deepIndex + ILevelGoal.DHeight + ILevelGoal.HalfHeight)
                    {
                        _ChangeDeepIndex = deep - SessionInfo.current.deepIndex - ILevelGoal.HalfHeight;
                        Debug.Log(this.name + "    1111   " + _ChangeDeepIndex);
                        return _ChangeDeepIndex;
                    }

                    Debug.Log(this.name + "    _ChangeDeepIndex = 0   1111   " + deep+ "   "+minUpper.slot.position);
                    return _ChangeDeepIndex = ChangeIndexInfinity;
                }

                
            }   
                

            deep = GetMaxSlotPosition(minUpper);
            minIndex = GetMinSlotPosition(minUpper);
            //  当所有操作元素在屏幕上半部分的时候往下走
            if (IsUpperArea(deep) || (!IsUpperArea(deep + (deep - SessionInfo.current.deepIndex - ILevelGoal.HalfHeight))&& ILevelGoal.IsUnderWater(minIndex) && minIndex > SessionInfo.current.deepIndex+ ILevelGoal.HalfHeight))
            {
                _ChangeDeepIndex = deep - SessionInfo.current.deepIndex - ILevelGoal.HalfHeight;
                Debug.Log(this.name + "    222   " + _ChangeDeepIndex);
                return _ChangeDeepIndex;
            }


            Debug.Log(this.name + "    _ChangeDeepIndex = 0   2222   " + deep+ "   "+minUpper.slot.position);
            return _ChangeDeepIndex = 0;
        }
       
        // Without a flood goal, the reference content is the one with the largest
        // GetMaxSlotPosition.
        var maxUpper = Utils.GetMax(all.Where(x=> x != null), t => GetMaxSlotPosition(t));
        
        if (maxUpper == null)
        {
            all = targetsd.Where(x => x != null).SelectMany(x => x.Where(s => s != null));
            maxUpper = Utils.GetMax(all.Where(x => x != null), t => GetMaxSlotPosition(t));
            if (maxUpper == null)
                return _ChangeDeepIndex = ChangeIndexInfinity;

            else
            {
                deep = GetMaxSlotPosition(maxUpper);
                int minIndex = GetMinSlotPosition(maxUpper);
                if (minIndex < SessionInfo.current.deepIndex)
                {
                    // This simplifies to deep - deepIndex - DHeight + 2. For example, deep 12,
                    // deepIndex 10 and DHeight 8 give -4.
                    return _ChangeDeepIndex = minIndex - SessionInfo.current.deepIndex - ILevelGoal.DHeight + (deep - minIndex + 2);
                }

                return _ChangeDeepIndex = 0;
            }
            
                
        }

        

        deep = GetMaxSlotPosition(maxUpper);
        var minIndex1 = GetMinSlotPosition(maxUpper);

        // This simplifies to deep - deepIndex - DHeight + MoveThreshold. For example, deep 18,
        // minIndex 11, deepIndex 10, DHeight 8 and MoveThreshold 3 pass 11 < 13 and give 3.
        if (minIndex1 < SessionInfo.current.deepIndex + ILevelGoal.MoveThreshold)
        {
            return _ChangeDeepIndex = minIndex1 - SessionInfo.current.deepIndex - ILevelGoal.DHeight + (deep - minIndex1 + ILevelGoal.MoveThreshold);
        }

        // Every return path also stores its result in _ChangeDeepIndex.
        return _ChangeDeepIndex = 0;
    }
}
