/*
 * Spawns a single MyCloud next to one of these blocks during the reaction phase. Each creator adds
 * itself to a static list in Initialize and leaves it in OnKill, and session quit or level end
 * clears the list and the shared flag. The nested reaction reads that list and skips when a cloud
 * already exists. Otherwise it picks a random matchable creator and a random straight neighbour of
 * it, plays the creator's fire effect, adds the cloud, bumps a cloud collection goal if one exists
 * and returns a gravity result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

public class MyCloudCreator : IBlock, ISounded, INeedToBeSetup, IMyExceptGravitySlot, IMyInfectionExcept {

    public class MyCloudCreatorReaction :  Reaction
    {
        /// <summary>
        /// Collection goal whose target is a MyCloud, looked up once in MyInital; it stays null
        /// when the level has none, and then spawns count toward nothing.
        /// </summary>
        CollectionGoal cGoal = null;

        public override void MyInital ()
        {
            cGoal = ILiveContent.GetAll<CollectionGoal>(x => x.target is MyCloud).FirstOrDefault();
        }

        public override int GetPriority ()
        {
            return 100;
        }

        public override bool IsSuitable ()
        {
            // Suitable only while at least one creator is live on the field.
            return ILiveContent.Contains<MyCloudCreator>(x => true);
        }

        public override ReactionType GetReactionType ()
        {
            return ReactionType.Move;
        }

        public override IEnumerator React ()
        {
            // all is the static creator list shared with the outer class.
            if (all==null || all.Count <= 0)
                yield break;

            List<MyCloudCreator> matchableCreators=all.Where(x=>x.slot.IsMatchable).ToList();
            if (matchableCreators.Count <= 0)
                yield break;
            
            // Only one cloud at a time: any live MyCloud stops spawning.
            if (ILiveContent.GetAll<MyCloud>(x => true).Count > 0)
            yield break;

            // After a spawn sets the flag, the next call only clears it and returns. A second
            // spawn therefore needs at least two more calls, and the earlier cloud must be gone by
            // then.
            if (isCreatReaction) 
            {
                isCreatReaction = false;
                yield break;
            }

             MyCloudCreator iCreator = matchableCreators.GetRandom();
            if (iCreator == null)
                yield break;

            // Only straight sides (IsStraight keys) are used, and Distinct drops repeats in case
            // several sides map to the same slot.
            List<Slot> surroundSlots =
                iCreator.slot.nearSlot.Where(y => y.Key.IsStraight()).Select(z => z.Value).Distinct().ToList();
            if (surroundSlots.Count == 0)
                yield break;

            // A slot qualifies only if it is active, holds at least one content item, and none of
            // its contents implement IMyInfectionExcept, so empty slots are never chosen.
            List<Slot> candidates = surroundSlots.Where(x => x!=null && x.isTotalActiveSlot && x.Content().Count() > 0 && !x.Content().Any(y => y is IMyInfectionExcept)).ToList();
            if (candidates.Count == 0)
                yield break;

            Slot target = candidates.GetRandom();
            iCreator.CreatAnimation();
            MonoBehaviourAssistant<FieldAssistant>.main.Add<MyCloud>(target.position, ItemColor.Unknown);

            if (cGoal)
            cGoal.AddCount(1);

            isCreatReaction = true;

            yield return ReactionResult.Gravity;
        }
    }
    [SerializeField]
    MyBlockRandomAni mbAni;
    /// <summary>
    /// Shared by all creators and the reaction, and reset in OnMySessionQuit.
    /// </summary>
    static bool isCreatReaction=false;
    public override void Initialize()
    {
        Project.onMySessionQuit.AddListener(OnMySessionQuit);
        Project.onMySessionStart.AddListener(OnMySessionStart);
        // Level end goes to the same handler as session quit, so both clear the list and the flag.
        Project.onLevelEnd.AddListener(OnMySessionQuit);

        all.Add(this);
        base.Initialize();
    }

    public override void OnKill()
    {
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnChipDestroyed);
        Project.onMySessionStart.RemoveListener(OnMySessionStart);

        if (all.Contains(this))
        {
            all.Remove(this);
        }

        base.OnKill();
    }

    void OnMySessionStart()
    {
        animator.Play("Awake");
    }

    private void OnMySessionQuit()
    {
        all.Clear();
        isCreatReaction = false;
    }

    void OnChipDestroyed(ISlotContent content)
    {

    }

    public override bool CanItContainChip()
    {
        return false;
    }

    public override void Deserialize(System.Xml.Linq.XElement xContent, SlotContent slotContent)
    {
        
    }

    public override void Serialize(System.Xml.Linq.XElement xContent)
    {
        
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
        
    }


    /// <summary>
    /// Registry of live creators: filled in Initialize, emptied one by one in OnKill and all at
    /// once on session quit.
    /// </summary>
    static List<MyCloudCreator> all = new List<MyCloudCreator>();

    public override IEnumerator GetAnimationNames()
    {
        yield return "Awake";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Awake";
        yield return "Fire";

    }

    /// <summary>
    /// Called by the reaction on the chosen creator just before its cloud is added; switches the
    /// random animation to its Heal state and plays the Fire sound listed in GetSoundNames.
    /// </summary>
    public void CreatAnimation()
    {
        mbAni.SetState(MyRandomAniBase.StateType.Heal);
        sound.Play("Fire");
    }
}
