/*
 * Shows an icon that previews the bomb the currently pressed slots would make. Initialize hides
 * the object, stores the starting sprite as the default, and subscribes to two project events.
 * Session start shows the object and plays the "Awake" animation and sound. A change in stack
 * count recomputes the icon. OnKill removes both listeners. FireAni plays "Spawn" and puts the
 * default icon back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

public class MatchChainCombinationIndicator : ILiveContent, IAnimated, ISounded
{
    [SerializeField]
    ContentAnimator cAnim;
    [SerializeField]
    ContentSound cSound;
    [SerializeField]
    GameObject mGo;
    public Transform spawnPos;

    [SerializeField]
    UnityEngine.UI.Image indicatorIcon;
    /// <summary>
    /// Fallback icon, taken from the Image in Initialize; every reset in this class restores this
    /// sprite.
    /// </summary>
    Sprite defaultSprite;
    [HideInInspector]
    public MatchChainRule mcRule;
    public override void Initialize()
    {
        base.Initialize();
        SetActivate(false);
        Project.onMySessionStart.AddListener(AwakeAnimation);
        Project.onStackCountChanged.AddListener(OnStackCountChanged);
        defaultSprite = indicatorIcon.sprite;
    }



    #region UI 조정
    void OnStackCountChanged()
    {
        // Gathers the pressed slots from all active slots, in dictionary order.
        var pressedlist =   Slot.allActive.Values.Where(x => x.isPressed).ToArray();
        // Zero or one pressed slot cannot form a combination, so the default icon is shown.
        if(pressedlist==null||pressedlist.Count()<=1)
        {
            indicatorIcon.sprite = defaultSprite;
            return;
        }
        // The first entry in mcRule.combinations that accepts the pressed slots wins, so list
        // order sets priority; null entries are skipped.
        var combination = mcRule.combinations.FirstOrDefault(c =>  c != null && c.IsSuitable(pressedlist));
        if (combination != null)
        {
            // Only bombs that implement IMyGetIcon supply an icon, fetched for the rule's stack
            // color; any other bomb keeps the default icon.
            if(combination.bomb is IMyGetIcon)
                indicatorIcon.sprite = (combination.bomb as IMyGetIcon).GetIcon(mcRule.stackColor);
            else
                indicatorIcon.sprite = defaultSprite;
        }
        else
        {
            indicatorIcon.sprite = defaultSprite;
        }

    }

    #endregion

    public override void OnKill()
    {
        Project.onMySessionStart.RemoveListener(AwakeAnimation);
        Project.onStackCountChanged.RemoveListener(OnStackCountChanged);

        base.OnKill();
    }

    public void FireAni()
    {
        SpawnAnim();
        indicatorIcon.sprite = defaultSprite;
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


    /// <summary>
    /// These names must match the strings passed to cAnim.Play below.
    /// </summary>
    public IEnumerator GetAnimationNames()
    {
        yield return "Awake";
        yield return "Spawn";
    }

    /// <summary>
    /// These names must match the strings passed to cSound.Play in this class.
    /// </summary>
    public IEnumerator GetSoundNames()
    {
        yield return "Awake";
        yield return "Spawn";
    }

    #region 애니메이션 이벤트
    public void ChangeCount(int cv)
    {
        
    }

    public void SpawnAnim()
    {
        cAnim.Play("Spawn");
        cSound.Play("Spawn");
    }
    #endregion
    
}
