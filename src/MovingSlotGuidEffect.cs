/*
 * Flickers a sprite renderer through random frames at random short intervals while enabled; the
 * loop starts on enable and stops on disable, so re-enabling never stacks loops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public class MovingSlotGuidEffect : MonoBehaviour
{
    [SerializeField] Sprite[] sprites;
    [SerializeField] SpriteRenderer renderer;

    /// <summary>
    /// All instances share this list, which the first Awake builds once: ten waits from 0.02 to
    /// 0.11 seconds.
    /// </summary>
    static List<WaitForSeconds> lWFS = new List<WaitForSeconds>();
    static bool isInitalized = false;

    void Awake()
    {
        if (!isInitalized)
        {
            for (int i = 0; i < 10; i++)
            {
                lWFS.Add(new WaitForSeconds(0.02f + i * 0.01f));
            }
            isInitalized = true;
        }
    }

    private void OnEnable()
    {
        StartCoroutine(IAnimation());
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator IAnimation()
    {
        while (true)
        {
            renderer.sprite = sprites.GetRandom();
            yield return lWFS.GetRandom();
        }
    }
}
