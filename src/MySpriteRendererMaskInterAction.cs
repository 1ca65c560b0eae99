/*
 * Applies mask settings to the sprite renderers stored in lSprite, which GetSprite fills from the
 * children. The enum overload sets SpriteMaskInteraction. The bool overload swaps materials
 * between MyMovingSlot's masked and default materials. Both overloads toggle the objects in
 * lGoActiveOnNoneAction, and both skip destroyed entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MySpriteRendererMaskInterAction : MonoBehaviour
{
    public List<SpriteRenderer> lSprite = new List<SpriteRenderer>();
    public GameObject[] lGoActiveOnNoneAction;


    [Sirenix.OdinInspector.Button]
    public void GetSprite()
    {
        // Includes inactive children and appends, so running it twice adds duplicate entries.
        foreach( var iter in transform.GetComponentsInChildren<SpriteRenderer>(true))
        {
            lSprite.Add(iter);
        }
    }

    public void SetMaskInteraction(SpriteMaskInteraction interaction)
    {
        for (int i = 0; i < lSprite.Count; i++)
        {
            if(lSprite[i])
                lSprite[i].maskInteraction = interaction;
        }
        if (lGoActiveOnNoneAction != null)
        { 
            // These objects are active only when no masking applies.
            var isOn = interaction == SpriteMaskInteraction.None;
            for (int i = 0; i < lGoActiveOnNoneAction.Length; i++)
                if (lGoActiveOnNoneAction[i])
                    lGoActiveOnNoneAction[i].SetActive(isOn);
        }
    }

    public void SetMaskInteraction(bool isMovingStart)
    {
        // Does nothing in a level without a MyMovingSlot.
        if (MyMovingSlot.main == null)
            return;
        Material target;
        if (isMovingStart)
        {
            target = MyMovingSlot.main.maskedMaterial;
        }
        else
        {
            target = MyMovingSlot.main.defaultSpriteMaterial;
        }

        // Objects are hidden while movement is under way and shown again when it ends.
        for (int i = 0; i < lGoActiveOnNoneAction.Length; i++)
            if (lGoActiveOnNoneAction[i])
                lGoActiveOnNoneAction[i].SetActive(!isMovingStart);

        for (int i = 0; i < lSprite.Count; i++)
        {
            if (lSprite[i])
                lSprite[i].material = target;
        }
    }

    public void SetSortingLayer(string layerName)
    {
        // The layer name is converted to an ID once and then applied to every renderer.
        int index = SortingLayer.NameToID(layerName);
        for (int i = 0; i < lSprite.Count; i++)
        {
            if (lSprite[i])
                lSprite[i].sortingLayerID = index;
        }
    }
}
