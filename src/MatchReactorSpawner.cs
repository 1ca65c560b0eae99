/*
 * Drives a gauge that fills toward the design's required match-reaction count, and plays awake and
 * spawn animations and sounds. Initialize stores the instance in the static main, hides the root
 * object, subscribes AwakeAnimation to session start and precomputes a reciprocal of the required
 * count. OnKill clears main and removes the listener. ChangeCount tweens the gauge, and TrySpawn
 * always plays the spawn animation but plays the sound only on success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;
using UnityEngine.UI;
using DG.Tweening;

public class MatchReactorSpawner : ILiveContent, IAnimated, ISounded
{
    public static MatchReactorSpawner main = null;

    [SerializeField] private ContentAnimator cAnim;
    [SerializeField] private ContentSound cSound;
    [SerializeField] private GameObject mGo;
    public Transform spawnPos;
    [SerializeField] private Image gage;

    float inv_Count;
    public float curValue = 0f; 
    public override void Initialize()
    {
        main = this;

        SetActivate(false);
        Project.onMySessionStart.AddListener(AwakeAnimation);
        // Multiplying by this reciprocal turns a count into a fill fraction: with 5 required it is
        // 0.2, so a count of 3 fills 0.6.
        inv_Count = 1f / SessionInfo.current.design.requireMatchReactionCount;
        base.Initialize();
    }

    public override void OnKill()
    {
        main = null;
        Project.onMySessionStart.RemoveListener(AwakeAnimation);
        base.OnKill();
    }
    void SetActivate(bool b)
    {
        mGo.SetActive(b);
    }
    void AwakeAnimation()
    {
        SetActivate(true);
        cAnim.Play("Awake");
        cSound.Play("Awake");
    }

    public IEnumerator GetAnimationNames() {
        yield return "Awake";
		yield return "Spawn";
	}

	public IEnumerator GetSoundNames() {
        yield return "Awake";
        yield return "Spawn";

    }

    Tween tw;
    /// <summary>
    /// Tweens the fill from the previous count to newCount over 0.3 seconds; curValue is set at once so a
    /// call made mid-tween starts from the new target, and the running tween is killed.
    /// </summary>
    public void ChangeCount(int newCount)
    {
        if (tw != null && tw.IsPlaying())
        {
            tw.Kill();
        }
        tw = DOVirtual.Float(curValue, newCount, 0.3f, f =>
        {
            gage.fillAmount = f * inv_Count;
        }).OnComplete(() =>
        {
            curValue = newCount;
        });
        curValue = newCount;
    }

    public void TrySpawn(bool success)
    {
        cAnim.Play("Spawn");
        if (success)
        {
            cSound.Play("Spawn");
        }
    }

}
