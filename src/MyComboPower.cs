/*
 * Counts successful matches toward a combo threshold and shows the progress in a fill bar. Once
 * the threshold is reached, it places the reference chip on random slots that hold ordinary chips.
 * Matches report through the static SetComboCount, which forwards to the instance held in main;
 * reaching comboCount sets isMade. MakeReward, run from a match reaction, clears the combo, sends
 * one node effect per chosen slot from the emitter, and waits for all of them to land. isProcess
 * blocks a second reward from starting while one runs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;
using UnityEngine.UI;
using DG.Tweening;
using Debug = UnityEngine.Debug;

public class MyComboPower : ILiveContent, ILevelRuleExclusive, IAnimated, ISounded
{
    public static MyComboPower main = null;
    public static int MaxComboPowerNum = 20;

    public enum Combo
    {
        None,
        Add,
        Reset
    }

    [SerializeField] private ContentAnimator cAnim;
    [SerializeField] private ContentSound cSound;
    public GameObject mGo;

    private GameObject aniGo;
    [SerializeField] private int curComboCount;
    [SerializeField] private int comboCount;
    private bool _isStart;
    /// <summary>
    /// Turning this off also disables the starteMark animator and restores its image to full
    /// opacity.
    /// </summary>
    [SerializeField]
    bool isStart
    {
        get { return _isStart; }
        set
        {
            _isStart = value;
            starteMark.enabled = _isStart;
            if (!_isStart)
            {
                var color = starteMarkImage.color;
                color.a = 1f;
                starteMarkImage.color = color;
            }
        }
    }
    [SerializeField] bool isMade;
    [SerializeField] private Image image;
    public bool isProcess;
    [ContentSelector] public NodeEffect nodeEffect;
    public Transform emitter;
    [ContentSelector]
    public IChip reference;

    public bool IsCompatibleWith(LevelRule rule)
    {
        return rule is MatchThreeSwapRule;
    }

    float invComboCount;

    [SerializeField] private int makeNumMin = 4;
    [SerializeField] private int makeNumMax = 9;
    [SerializeField] private LinearAnimatior starteMark;
    private Image starteMarkImage;
    private Tweener tw;
    public override void Initialize()
    {
        main = this;
        starteMarkImage = starteMark.GetComponent<Image>();

        isStart = false;
        isMade = false;
        int designCount = SessionInfo.current.design.comboNumber;
        // A design value of 0 falls back to 4, which also keeps invComboCount finite.
        comboCount = designCount != 0 ? designCount : 4;
        Project.onMySessionStart.AddListener(AwakeAnimation);
        invComboCount = 1f / comboCount;
        curComboCount = 0;
        image.fillAmount = 0f;
        SetActivate(false);
        wfs = new WaitForSeconds(0.1f);
        base.Initialize();
    }

    public override void OnKill()
    {
        main = null;
        Project.onMySessionStart.RemoveListener(AwakeAnimation);
        base.OnKill();
    }

    void AwakeAnimation()
    {
        SetActivate(true);
        cAnim.Play("Awake");
        cSound.Play("Awake");
    }
    public static void SetComboCount(Combo c)
    {
        if (main == null)
        {
            return;
        }

        main._SetComboCount(c);
    }

    private void _SetComboCount(Combo c)
    {
        if (c == Combo.None)
        {
            return;
        }

        if (c == Combo.Reset)
        {
            //매칭 실폐시 초기화
            curComboCount = 0;
            isStart = false;

            SetComboBar();
        }
        else
        {
            curComboCount++;

            // After isMade is set, further matches still raise the count but no longer update the
            // bar. A Reset clears the count and the bar but leaves isMade true until MakeReward
            // consumes it.
            if (!isMade)
            {
                isMade = curComboCount >= comboCount;	
                SetComboBar();                
            }
        }
    }

    private void SetComboBar()
    {
        if (tw != null && tw.IsPlaying())
        {
            tw.Kill();
        }

        // The count is clamped to comboCount: with 4 needed and 6 counted, the fill is 0.25 * 4 =
        // 1.
        var value = invComboCount * Mathf.Min(curComboCount, comboCount);

        tw = DOVirtual.Float(image.fillAmount, value, 0.7f, (f) => { image.fillAmount = f; });
    }

    List<Slot> lSlots = new List<Slot>();
    WaitForSeconds wfs;
    public IEnumerator MakeReward()
    {
        if (main == null || !isMade || isProcess)
            yield break;

        isStart = false;
        isMade = false;
        curComboCount = 0;
        SetComboBar();
        yield return StartCoroutine(IProcess());
    }

    IEnumerator IProcess()
    {
        isProcess = true;
        // The integer Random.Range excludes its upper bound, so the defaults give 4 to 8 spawns.
        int makeNum = Random.Range(makeNumMin, makeNumMax);
        int spawnedItem = 0;
        // Candidates are active slots whose current content is a default chip that is not already
        // being destroyed.
        lSlots = Slot.allActive.Values.Where(x => x.isTotalActiveSlot).Select(s => s.GetCurrentContent()).Where(c => c is IChip && c is IDefaultSlotContent && !c.destroying).Select(c => c.slot).ToList();
        for (int i = 0; i < makeNum; i++)
        {
            // When no target comes back, this pass spawns nothing, so fewer than makeNum chips may
            // appear. Each chosen slot is removed so no two effects aim at it.
            var target = lSlots.GetRandom();
            if (target)
            {
                lSlots.Remove(target);
                spawnedItem++;
                NodeEffect effect = Content.Emit(nodeEffect);

                effect.transform.SetParent(FieldAssistant.main.sceneFolder);
                effect.transform.Reset();
                effect.transform.position = emitter.position;

                effect.SetTarget(target.transform);
                // target is declared inside the loop, so each callback adds the chip to its own
                // slot. The callback also lowers the pending count that the wait below checks.
                effect.onReach = () => {
                    spawnedItem--;
                    FieldAssistant.main.Add(reference, target, ItemColor.Unknown);
                };
                effect.Play();
                cAnim.Play("Spawn");
                cSound.Play("Spawn");
                yield return wfs;
            }
        }
        // Waits until every emitted effect has reached its slot before finishing the reward.
        while(spawnedItem > 0)
        {
            yield return null;
        }
        SessionInfo.current.rule.matchDate++;
        isProcess = false;
    }

    private void SetActivate(bool b)
    {
        mGo.SetActive(b);
    }

    public IEnumerator GetAnimationNames()
    {
        yield return "Awake";
        yield return "Spawn";
    }

    public IEnumerator GetSoundNames()
    {
        yield return "Awake";
        yield return "Spawn";
  
    }
}
