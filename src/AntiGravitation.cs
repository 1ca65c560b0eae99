/*
 * Level extension that redirects falling slot by slot. During Setup it raises the game assistant's
 * antigravity mark and then reads each slot's extension data. It replaces the slot's falling sides
 * with the straight sides flagged there, places a gravity icon under the slot's MychildRoot and
 * rotates that root. Finally it recalculates the slot's falling target.
 */
#pragma warning disable 0649

using UnityEngine;
using System.Collections.Generic;
using Solsalor.GameCore;

public class AntiGravitation : ILevelExtension
{
    [SerializeField]
    private Transform gravityIcon;

    override public void Setup(ILevelExtension.LevelExtensionInfo info)
    {
        Project.onMySessionStart.AddListener(OnMySessionStart);
        MonoBehaviourAssistant<MyGameAssistant>.main.SetAntigravitymark(true);

        foreach (Slot slot in Slot.all.Values)
        {
            SlotExtension data = info.GetSlot(slot.position);
            
            // Every slot's falling set is emptied here. Slots without extension data therefore end
            // up with no falling sides and skip the recalculation below.
            slot.falling.Clear();

            if (data != null)
            {
                foreach (Side side in Utils.straightSides)
                {
                    if (data[side.ToString()].Bool)
                    {
                        slot.falling.Add(side, null);
                        // When several sides are flagged, the last one in Utils.straightSides
                        // order becomes the stored direction.
                        slot.antigravitationFallingDirection = side;

                        Transform gravity = Object.Instantiate(gravityIcon);
                        var myicongravity = gravity.GetComponent<MyGravityIcon>();
                        myicongravity.position = slot.position;
                        // Each created icon keeps its slot position and is collected in
                        // lMyGravityIcon.
                        lMyGravityIcon.Add(myicongravity);
                        
                        gravity.SetParent(slot.MychildRoot);
                        gravity.Reset();

                        float angle = 0;
                        switch (side)
                        {
                            case Side.Up:
                                angle = 90;
                                break;
                            case Side.Down:
                                angle = 270;
                                break;
                            case Side.Left:
                                angle = 180;
                                break;
                            case Side.Right:
                                angle = 0;
                                break;
                        }

                        // The rotation is set on the shared MychildRoot rather than on the icon,
                        // so the last flagged side decides it; for example, Down turns the root
                        // 270 degrees around z.
                        slot.MychildRoot.localEulerAngles = Vector3.forward * angle;
                    }
                }

                // This runs only after all flagged sides have been added, so the falling target
                // reflects the new directions.
                slot.CulculateFallingSlot();
            }
        }
    }

    private void OnMySessionStart()
    {
        
    }

    private List<MyGravityIcon> lMyGravityIcon = new List<MyGravityIcon>();
}
