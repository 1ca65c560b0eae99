/*
 * Defines a block that holds no chip and writes no XML state, and whose IMyInfectionExcept marker
 * keeps its slot out of MyDirtCreator's spread targets. Its only real behavior is the slot-moving
 * handoff: EndSlotMovingStart hides effects and returns a body copy to move, and
 * EndSlotMovingFinish destroys the copy and restores them.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MyDontDestroyableBlock : IBlock, IMyMovingSlotItem, IDontHitableBlock, IMyInfectionExcept
{
    [SerializeField] private GameObject bodyRoot;
    [SerializeField] private GameObject[] effectGos;

    private MySpriteRendererMaskInterAction bodyMask;
    private GameObject dummy;
    [SerializeField] private GameObject movingSlotLockMark;
    private bool isMovingSlotLock;

    public override void Initialize()
    {
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();
        base.Initialize();
    }

    public override void OnKill()
    {
        // dummy is created without a parent, so it is destroyed here explicitly.
        if (dummy)
        {
            Destroy(dummy.gameObject);
        }

        base.OnKill();
    }

    public override bool CanItContainChip()
    {
        return false;
    }

    public override void Serialize(XElement xContent)
    {
    }

    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
    }

    public void EndSlotMovingFinish()
    {
        // Must follow EndSlotMovingStart, which creates dummy; the saved states are reapplied and
        // mask interaction is turned off.
        Destroy(dummy.gameObject);
        foreach (var f in effectState)
            f.Key.SetActive(f.Value);
        effectState.Clear();
        if (bodyMask)
            bodyMask.SetMaskInteraction(false);


        dummy = null;
    }

    private Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();

    public Transform EndSlotMovingStart()
    {
        if (bodyMask)
            bodyMask.SetMaskInteraction(true);
        // Each effect's active state is recorded before hiding, so EndSlotMovingFinish can restore
        // exactly what was visible.
        effectState.Clear();
        if (effectGos != null)
        {
            for (int a = 0; a < effectGos.Length; a++)
            {
                effectState.Add(effectGos[a], effectGos[a].activeSelf);
                effectGos[a].SetActive(false);
            }
        }


        if (dummy)
            Destroy(dummy.gameObject);
        dummy = Instantiate(bodyRoot);
        if (dummy)
        {
            return dummy.transform;
        }

        return null;
    }

    public void BeforeMoving()
    {
    }

    public void AfterMoving()
    {
    }

    public bool IsMovingSlotLockItem()
    {
        return isMovingSlotLock;
    }
}
