/*
 * A slot modifier that collects ingredient chips. It is compatible only with an ingredients goal,
 * and on setup it parents itself to the slot's MychildRoot and resets its transform. When
 * MyIngredientDestroyHolderReaction takes a chip from its slot, GetAnimation plays the Get
 * animation and sound and calls JustDestroyEffect. Its tag is drawn only when the slot lists
 * content with exactly this name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

[SlotTagRenderer('I', System.ConsoleColor.DarkBlue, System.ConsoleColor.DarkGreen, 0)]
public class MyIngredientDestroyHolder : ISlotModifier,IGoalExclusive,INeedToBeSetup,IMyMovingSlotExclusive,IAnimated,ISounded
{
    public static bool IsTagVisible(SlotSettings slot) =>
        slot.content.Contains(x => x.name == "MyIngredientDestroyHolder");

    /// <summary>
    /// Nothing is persisted; the holder has no per-slot data.
    /// </summary>
    public override void Serialize(System.Xml.Linq.XElement xContent)
    {

    }

    public override void Deserialize(System.Xml.Linq.XElement xContent, SlotContent slotContent)
    {

    }

    public bool IsCompatibleWithGoal(ILevelGoal goal)
    {
        return goal is IngredientsGoal;
    }

    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        transform.SetParent(slot.MychildRoot);
        transform.Reset();
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "Get";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Get";
    }

    /// <summary>
    /// Plays the same name that GetAnimationNames and GetSoundNames report.
    /// </summary>
    public void GetAnimation()
    {
        animator.Play("Get");
        sound.Play("Get");
        JustDestroyEffect();
    }
}
