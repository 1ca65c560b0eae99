/*
 * Pulses the move counter's background while five or fewer moves remain, except in the Bonus
 * playing mode. It listens to Project.onMoveCountChange only while enabled. A low count starts a
 * coroutine that cycles the color with DOTween, and a count above five stops it and fades back to
 * white. isWarning keeps a second pulse from starting and is reset, along with all tweens, on
 * disable.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MoveLowWarning : MonoBehaviour
{
    [SerializeField]
    private Image moveBg;
    [SerializeField]
    private Color endColor;
    [SerializeField]
    private float   tweenColor;
    private WaitForSeconds wfs;
    public bool isWarning;

    private void Awake()
    {
        // Cached so that each hold in the loop reuses one 0.1 second wait.
        wfs = new WaitForSeconds(0.1f);
    }

    void OnEnable()
    {
        Project.onMoveCountChange.AddListener(OnMoveCountChange);
    }
    void OnDisable()
    {
        Project.onMoveCountChange.RemoveListener(OnMoveCountChange);
        StopAllCoroutines();
        isWarning = false;
        // Kills any fade still running so it cannot recolor the image after the reset to white.
        moveBg.DOKill();
        moveBg.color = Color.white;
    }

    IEnumerator IChangeColor()
    {
        // Each tween's OnComplete clears this flag; the loop polls it every frame to wait out the
        // one-second fade.
        var isWait = true;
        while (true)
        {
            isWait = true;
            moveBg.color = Color.white;
            moveBg.DOColor(endColor, 1).OnComplete(() => { isWait = false; });
            while (isWait)
            {
                yield return null;
            }

            isWait = true;
            moveBg.color = endColor;
            yield return wfs;
            moveBg.DOColor(Color.white, 1).OnComplete(() => { isWait = false; });
            while (isWait)
            {
                yield return null;
            }
        }

    }

    void OnMoveCountChange()
    {

        // Six or more moves end the warning; five or fewer start it.
        if (SessionInfo.current.GetMovesCount() > 5)
        {
            if (isWarning)
            {
                isWarning = false;
                StopAllCoroutines();
                moveBg.DOColor(Color.white, 0.5f);
            }

        }
        else
        {
            if (isWarning)
            {
                return;
            }
            if (SessionInfo.current.rule.GetMode()==PlayingMode.Bonus)
            {
                return;
            }
         
            isWarning = true;
            StartCoroutine(IChangeColor());
        }

    }

}
