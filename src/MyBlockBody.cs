/*
 * Shows a block's remaining layer count on a label and heart icon, and picks a heal, hit or
 * destroy animation state when that count changes. SetInit sets the count without animating.
 * SetLayer compares the new count with the previous one and lowers the sprite mesh frame. Awake
 * logs an error when the mesh frame starts below baseLayer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Anima2D;
using TMPro;

public class MyBlockBody : MonoBehaviour
{
    [SerializeField]
    MyRandomAniBase mrAni;
    public int baseLayer = 4;
    public SpriteMeshAnimation sma;

    [SerializeField]
    GameObject heartRoot;
    [SerializeField]
    TextMeshPro lifeLabel;

    public int curLayer;
    public Transform mTrans;

    private void Awake()
    {
        if (sma != null && sma.frame < baseLayer)
        {
            Debug.LogError(" baseLayer보다 SpriteMeshAnimation의 frame이 작으면 안된다  ");
        }
    }

    public void SetHeart(int layer)
    {
        if(lifeLabel)
        {
            lifeLabel.text = layer.ToString();
        }
        if(layer <= 0 && heartRoot)
        {
            heartRoot.SetActive(false);
        }
    }
    public void SetInit(int tLayer)
    {
        curLayer = tLayer;

        SetHeart(curLayer);
    }

    public void SetLayer(int layer)
    {
        // An equal count also counts as a heal: from 3, SetLayer(3) plays Heal and SetLayer(2)
        // plays Hit.
        var isHeal = (curLayer <= layer);
        curLayer = layer;
        SetHeart(curLayer);
        if (layer > 0)
        {
            // The frame only moves down: frame 4 with layer 2 becomes 2, but layer 5 leaves it at
            // 4.
            if (sma != null && sma.frame >= layer)
            {
                sma.frame = layer;
            }

            if (isHeal)
            {
                mrAni.SetState(MyRandomAniBase.StateType.Heal);
            }
            else
            {
                mrAni.SetState(MyRandomAniBase.StateType.Hit);
            }
           
        }
        else
        {
            mrAni.SetState(MyRandomAniBase.StateType.Destroy);
        }
    }

    public void SetState(MyRandomAniBase.StateType state)
    {
        mrAni.SetState(state);
    }



    public IEnumerator ICheckDestroyAni()
    {

        yield return StartCoroutine(mrAni.ICheckDestroyAniFinish());
   
    }

}
