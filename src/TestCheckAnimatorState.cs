/*
 * Inspector-button test hooks for the Animator on this object: one logs the layer-0 state, clip
 * and elapsed time, one sets a bool parameter once and then logs, and one forwards a chosen state
 * to a MyRandomAniBase.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class TestCheckAnimatorState : MonoBehaviour
{
    Animator ani;

    public int hitHash;
    public int hitHash2;
    public float hitAniTime;

    AnimationEvent ae;

    [SerializeField] string testTrigger;
    [SerializeField] string hitStatName;
    [SerializeField] string hitAniClipName;
    bool isHitAni;
    float aniTime;
    [SerializeField] string hitClipAni;
    [SerializeField] string destroyAni;
    [SerializeField] MyRandomAniBase mra;
    public MyRandomAniBase.StateType testState;

    private void Start()
    {
        // ani stays null until Start runs.
        ani = GetComponent<Animator>();

    }


    [Button]
    public void CheckAniState()
    {

        var curStatInfo = ani.GetCurrentAnimatorStateInfo(0);
        var curClipInfo = ani.GetCurrentAnimatorClipInfo(0);


        // Elapsed seconds come from clip length times normalized time, e.g. a 2 s clip at 0.5
        // gives 1 s; looping states push normalizedTime past 1.
        var aTime = curClipInfo[0].clip.length * curStatInfo.normalizedTime;

        Debug.Log("myAnimatorClip.Length  : " + curClipInfo.Length
        + "  fullPathHash " + curStatInfo.fullPathHash
        + " " + Animator.StringToHash(curStatInfo.ToString())
        + "  clip.length : " + curClipInfo[0].clip.length
        + "  clip.name : " + curClipInfo[0].clip.name
        + "  aTime   " +
        aTime
        );


    }


    [Button]
    public void SetTrigger()
    {

        // Nothing in this class clears isHitAni, so only the first press sets the bool.
        if (isHitAni) return;

        isHitAni = true;
        ani.SetBool(testTrigger, true);

        CheckAniState();


    }



    [Button]
    public void TestState()
    {

        mra.SetState(testState);

    }


}
