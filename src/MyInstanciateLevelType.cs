/*
 * Instantiates a prefab chosen by the selected level's type and, once no UI animation is running,
 * plays Hit on its MyBlockRandomAni. With destroyOnDisable, the copy is destroyed on disable and a
 * new one is made on the next enable. Otherwise the first copy is kept and later enables return
 * early. Nothing is made while LevelDesign.selected is null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MyInstanciateLevelType : MonoBehaviour
{
    [SerializeField]
    GameObject clickPrefab;
    [SerializeField]
    GameObject swipPrefab;
    [SerializeField]
    GameObject chinPrefab;

    [SerializeField]
    Transform parent;

    [SerializeField]
    bool destroyOnDisable;

    [SerializeField]
    bool isFillEntireScreen;

    GameObject instanciatedGo;

    MyBlockRandomAni mrAni;

    void OnEnable()
    {
        if (destroyOnDisable)
        {
            if (instanciatedGo)
                Destroy(instanciatedGo);
        }
        else if (instanciatedGo)
            return;


        if (LevelDesign.selected == null)
            return;

        string levelType = MyLevelTypeMask.GetLevelType(LevelDesign.selected);

        // Any type string other than the three listed falls back to clickPrefab.
        var prefabToPut = clickPrefab;
        switch (levelType)
        {
            case "MatchClick":
                prefabToPut = clickPrefab;
                break;
            case "MatchThreeSwap":
                prefabToPut = swipPrefab;
                break;
            case "MatchChain":
                prefabToPut = chinPrefab;
                break;
        }

        instanciatedGo = Instantiate(prefabToPut);
        instanciatedGo.transform.SetParent(parent ?? this.transform);

        instanciatedGo.transform.Reset();
        if (isFillEntireScreen)
        {
            MyUtils.RectTransformUtils.RectTransFillEntireScreen(instanciatedGo);
        }

        mrAni = instanciatedGo.GetComponent<MyBlockRandomAni>();

        StartCoroutine(IAwakeAnimation());
    }


    /// <summary>
    /// Polls once per frame while CPanel.uiAnimation is above zero, so Hit plays only after that
    /// value drops to zero or below; OnDisable stops this wait.
    /// </summary>
    IEnumerator IAwakeAnimation()
    {
        while (CPanel.uiAnimation > 0)
            yield return null;
        mrAni.SetState(MyRandomAniBase.StateType.Hit);
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        if (destroyOnDisable && instanciatedGo)
            Destroy(instanciatedGo);

        // The reference is cleared only with the copy destroyed; a kept copy is found again by the
        // next enable.
        if (destroyOnDisable)
            instanciatedGo = null;
    }

}
