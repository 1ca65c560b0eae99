/*
 * A block whose nested reaction places an Ice on a chip next to a creator whenever no Ice is live.
 * Creators register in a static list on Initialize and leave it on kill. Session quit and level
 * end empty that list and reset the shared isCreatReaction flag. The reaction picks a random
 * creator on a matchable slot, plays its Fire animation, adds the Ice and requests gravity; the
 * flag then makes the next otherwise-eligible turn skip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Utils = Yurowm.GameCore.Utils;
using Yurowm.GameCore;

public class MyIceCreator : IBlock,ISounded, INeedToBeSetup,IMyExceptGravitySlot, IMyInfectionExcept
{
    [SerializeField]
    private MyBlockRandomAni mbAni;
    
    /// <summary>
    /// Shared by all creators and read by IceCreatorReaction.
    /// </summary>
    private static List<MyIceCreator> all = new List<MyIceCreator>();

    public override void Initialize()
    {
        all.Add(this);
        
        Project.onMySessionQuit.AddListener(OnMySessionQuit);
        Project.onMySessionStart.AddListener(OnMySessionStart);
        // Level end reuses the quit handler, so both events clear the list and the flag.
        Project.onLevelEnd.AddListener(OnMySessionQuit);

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

    private void OnMySessionStart()
    {
        animator.Play("Awake");
    }

   private void OnMySessionQuit()
    {
        // Clears the whole shared list, not only this instance, and resets the creation flag.
        all.Clear();
        isCreatReaction = false;
    }

    private void OnChipDestroyed(ISlotContent content)
    {
        
    }

    public override bool CanItContainChip()
    {
        return false; 
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
    }

    public override void Serialize(XElement xContent)
    {
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "Awake";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Awake";
        yield return "Fire";
    }


    public class IceCreatorReaction : Reaction
    {
        public override void MyInital()
        {
        }

        public override int GetPriority()
        {
            // Priority 101, compared with -9999 for the healer reaction.
            return 101;
        }

        public override bool IsSuitable()
        {
            return ILiveContent.Contains<MyIceCreator>();
        }

        public override ReactionType GetReactionType()
        {
            return ReactionType.Move;
        }

        public override IEnumerator React()
        {
            Debug.Log("IceCreatorReaction  React ");


            if (MyIceCreator.all == null)
            {
                yield break;
            }
            
            var creators = MyIceCreator.all.Where(x => { return x.slot.IsMatchable; }).ToList();

            if (creators.Count <= 0)
            {
                yield break;
            }

            // No Ice is created while any Ice is live; in that case the flag is left unchanged.
            if (ILiveContent.GetAll<Ice>().Count > 0)
            {
                yield break;
            }
            
            // Set after a creation. The next turn that gets this far skips once and clears the
            // flag; for example, if the Ice is gone by that turn, it skips and the turn after may
            // create again.
            if (isCreatReaction)
            {
                isCreatReaction = false;
                yield break;
            }

            MyIceCreator iceCreator = creators.GetRandom();
            
            
            if (iceCreator == null)
            {
                yield break;
            }

            // The distinct neighbours of the chosen creator in straight directions.
            List<Slot> checkSlot = iceCreator.slot.nearSlot.Where(y =>
                    y.Key.IsStraight())
                .Select(z => z.Value)
                .Distinct().ToList();

            if (checkSlot.Count == 0)
            {
                yield break;
            }
            
            // A target must be matchable, hold no block and hold a chip. It must also contain no
            // MySlotActiveModifier and no IMyInfectionExcept content.
            List<Slot> finalSlot = checkSlot.Where(x => x != null && x.IsMatchable &&
                                                        x.block == false &&
                                                        x.chip != null && !x.Content().Any(y => (y is MySlotActiveModifier) || (y is IMyInfectionExcept)))
                .ToList();

            if (finalSlot.Count == 0)
            {
                yield break;
            }
            
            Slot iceCreatSlot = finalSlot.GetRandom();

            iceCreator.CreatAnimation();
            
            MonoBehaviourAssistant<FieldAssistant>.main.Add<Ice>(iceCreatSlot.position, ItemColor.Unknown);

            MyIceCreator.isCreatReaction = true;

            // Asks for gravity after the Ice is placed on the chosen slot.
            yield return ReactionResult.Gravity;

        }
    }
    
    private static bool isCreatReaction;

    public void CreatAnimation()
    {
        mbAni.SetState(MyRandomAniBase.StateType.Heal);
        sound.Play("Fire");
    }
}
