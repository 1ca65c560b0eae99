/*
 * Implements a layered block that a hit never breaks; instead it strikes neighbouring chips. From
 * weighted random cases it picks a target chip and colour, shows them as an icon, and lists the
 * straight neighbours that hold that chip. The level reaction calls GetMatchNearSlot and then
 * Reaction. Reaction jumps the icon onto one claimed neighbour, hits it as a match and removes a
 * layer, then either chooses a new target or destroys the block at zero. The static list and
 * counter are shared by all instances and cleared when a level ends or the session quits.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DG.Tweening;
using MyUtils;
using Sirenix.OdinInspector;
using Stage;
using Trinity;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

public class MyNearReactionBlock : IBlock, INeedToBeSetup, ILayered, IDestroyable, IMyMovingSlotItem, IMyHealerTarget, IMyGetIcon, IMyRocketExclusive, IMyBoosterException
{
    public int MaxLayer = 4;
    /// <summary>
    /// Colour a neighbour chip must have to be struck; Uncolored accepts any colour.
    /// </summary>
    public ItemColor nextColor = ItemColor.Uncolored;

    /// <summary>
    /// Blocks set up in the current level, iterated by the level reaction.
    /// </summary>
    [ShowInInspector]
    public static List<MyNearReactionBlock> all = new List<MyNearReactionBlock>();


    public int layer { get; set; }

    private bool _isReaction;

    /// <summary>
    /// Each change moves the shared ReactionCount by one, so the counter equals the number of
    /// blocks whose strike is still running; setting the same value twice counts only once.
    /// </summary>
    public bool isReaction
    {
        get => _isReaction;
        set
        {
            if (_isReaction != value)
            {
                _isReaction = value;
                ReactionCount += _isReaction ? 1 : -1;
            }
        }
    }


    public static int ReactionCount = 0;

    

    public const string weight_parameter = "_boxweight";
    /// <summary>
    /// Serialize stores the weight as a parameter inside the content itself, which is where
    /// OnSetupByContentInfo reads it back.
    /// </summary>
    public class RandomBoxCase
    {
        public SlotContent content;
        public float weight = 1;
        public XElement Serialize()
        {
            content[weight_parameter].Float = weight;
            return content.Serialize(RandomCaseKey);
        }
    }

    public int destroyReward => 8;
    public int destroyLayerReward => 1;

    [SerializeField] private MyBlockBody mbdAni;
    public SlotContent targetContent;


    [SerializeField] private MySlotGeneratorIcon msicon;

    /// <summary>
    /// Filled by GetMatchNearSlot and consumed by Reaction, which picks only from it.
    /// </summary>
    private List<Slot> matchSlots = new List<Slot>();

    #region 베이스바디
    private int initalLayer;

    [SerializeField] private GameObject bodyRoot;
    [SerializeField] private GameObject[] effectGos;
    private MySpriteRendererMaskInterAction bodyMask;
    /// <summary>
    /// Body copy moved during a moving-slot animation; created in EndSlotMovingStart and destroyed
    /// in EndSlotMovingFinish or on kill.
    /// </summary>
    private GameObject dummy;
    #endregion //베이스바디

    #region 무빙슬롯락
    [SerializeField] private GameObject movingSlotLockMark;
    private bool isMovingSlotLock;
    #endregion //무빙슬롯락

    [System.NonSerialized] public List<RandomBoxCase> cases = new List<RandomBoxCase>();

    [SerializeField] private Sprite icon;


    public int GetLayerCount()
    {
        return MaxLayer;
    }
    public void OnChangeLayer(int layer)
    {
    }
    public IEnumerator Destroying()
    {
        yield return null;
    }
    public override bool CanItContainChip()
    {
        return false;
    }
    
    public static string RandomCaseKey = "random_case";
    
    public override void Initialize()
    {
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();
        
        
        Project.onLevelStart.AddListener(() =>
        {
            ReactionCount = 0;
        });
  
        Project.onLevelEnd.AddListener(OnLevelEnd);
        Project.onMySessionQuit.AddListener(OnLevelEnd);

        Project.onStartWaitingNextMove.AddListener(OnStartWaitingNextMove);


        base.Initialize();
    }

    /// <summary>
    /// Calling GetMatchNearSlot here also refreshes matchSlots; the rule is asked to react only in
    /// Wait mode, with a matchable slot and at least one matching neighbour.
    /// </summary>
    private void OnStartWaitingNextMove()
    {
        if (slot.IsMatchable && SessionInfo.current.rule.GetMode() == PlayingMode.Wait)
        {
            var matchNearSlots = GetMatchNearSlot().Where(y=>y!=null&&y.IsMatchable).Distinct();
            
            var count = matchNearSlots.Count();
            if (count > 0)
            {
                Debug.Log(this.name+"  MyNearReactionBlock     OnStartWaitingNextMove  "+slot.position);
                
                SessionInfo.current.rule.JustMatchReaction();
                
            }
        }
    }

    private void OnLevelEnd()
    {
        all.Clear();
        ReactionCount = 0;
    }

    public static int LayerImageTypeIndex = 3;

    public override void OnKill()
    {
        if (dummy)
        {
            Destroy(dummy.gameObject);
        }

        if (all.Contains(this)) all.Remove(this);
        
        Project.onStartWaitingNextMove.RemoveListener(OnStartWaitingNextMove);
        base.OnKill();
    }

    /// <summary>
    /// A straight neighbour qualifies when it holds a chip that is not being destroyed, whose name
    /// equals targetContent's and, unless nextColor is Uncolored, whose colour equals nextColor.
    /// The result is also kept in matchSlots for Reaction.
    /// </summary>
    public List<Slot> GetMatchNearSlot()
    {
        matchSlots.Clear();
 
        matchSlots = slot.nearStraightSlot.Values.Where(x =>
            {
                if (x != null && x.GetCurrentContent() != null && x.GetCurrentContent() is IChip && !x.GetCurrentContent().destroying)
                {
                    if (nextColor == ItemColor.Uncolored||x.GetCurrentContent() is IColored && (x.GetCurrentContent() as IColored).color == nextColor)
                    {
                        return x.GetCurrentContent().name.Equals(targetContent.name);
                    }
                        ;
                }
                return false;
            })
            .ToList();
        return matchSlots;
    }


    /// <summary>
    /// Weighted pick: with weights 1 and 3 the total is 4, and a roll of 2.5 falls to 1.5 after the
    /// first case and to -1.5 after the second, so the second is chosen. With no cases the icon is
    /// hidden and the old target stays.
    /// </summary>
    private void ChoiceNextContent()
    {
        if (cases.Count == 0)
        {
            msicon.gameObject.SetActive(false);
            
            return;
        }

        float totalWeight = cases.Sum(c => c.weight);
        var rand = UnityEngine.Random.Range(0, totalWeight);
        foreach (var c in cases)
        {
            rand -= c.weight;
            if (rand <= 0)
            {
                targetContent = c.content.Clone();
                break;
            }
        }

        // The case colour is mapped through the session colour mask; a colour that is not physical
        // or not in the mask becomes a random mask colour, and a case with no colour means any
        // colour matches.
        if (targetContent.HasParameter("color"))
        {
            var colorParameter = targetContent["color"];


            if (!ItemColorUtils.IsPhysicalColor(colorParameter.ItemColor) ||
                !SessionInfo.current.colorMask.ContainsKey(colorParameter.ItemColor))
            {
                nextColor = SessionInfo.current.colorMask.Values.GetRandom();
            }
            else
            {
                nextColor = SessionInfo.current.colorMask[colorParameter.ItemColor];
            }
  
        }
        else
        {
            nextColor = ItemColor.Uncolored;
        }
     

        this.msicon.gameObject.SetActive(true);
        this.msicon.transform.Reset();
        msicon.SetSprite(targetContent.name.GetPrefab<IChip>().GetContentIcon(this.nextColor));
    }

    /// <summary>
    /// Picks at random among this block's matches that are still in the list shared by all blocks
    /// in the pass, and removes the pick so no other block strikes the same slot. If all were
    /// already claimed no target is found. matchSlots is cleared either way.
    /// </summary>
    public void Reaction(List<Slot> totalNearSlot)
    {
        if (matchSlots.Count > 0)
        {
            var target = totalNearSlot.Where(x => matchSlots.Contains(x)).GetRandom();
            matchSlots.Clear();
            if (!target)
            {
                return;
            }

            isReaction = true;
            totalNearSlot.Remove(target);
            StartCoroutine(IReaction(target));
        }
    }

    /// <summary>
    /// Waits for the icon's jump tween, then hits the chip with a Matching reason. From layer 3 the
    /// block drops to 2 and picks a new target; from layer 1 it reaches 0, plays its destroy
    /// animation and destroys itself. The flag is cleared last, so the level reaction waits through
    /// the whole animation.
    /// </summary>
    private IEnumerator IReaction(Slot target)
    {
        bool isJumping = true;
        msicon.transform.DOJump(target.transform.position, 1f, 1, 0.6f).OnComplete(() => isJumping = false);
        while (isJumping)
        {
            yield return null;
        }
        
        msicon.transform.Reset();
        
        IChip chip = target.GetCurrentContent() as IChip;
        target.Hit(new HitContext(chip.slot, HitReason.Matching));

        if (--layer > 0)
        {
            SetLayer(layer);
            ChoiceNextContent();
        }
        else
        {
            msicon.gameObject.SetActive(false);
            SetLayer(0);

            sound.Play("Destroying");

            DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.MyNearReactionBlock, 1);

            yield return StartCoroutine(mbdAni.ICheckDestroyAni());
            if (all.Contains(this)) all.Remove(this);
            MyDestroy();
        }

        isReaction = false;

        yield return null;
    }

    private void SetLayer(int layer)
    {
        if (layer < 0) return;
        sound.Play("Hit");
        mbdAni.SetLayer(layer);
    }

    /// <summary>
    /// Layers are removed only in IReaction, each time this block strikes a neighbour.
    /// </summary>
    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        return 0; //자기 터치로는 못깨지도록 함
    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "Hit";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
        yield return "Destroying";
    }

    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("layer", layer));
        foreach (var content in cases) xContent.Add(content.Serialize());
    }

    /// <summary>
    /// Each case's XML text goes under a numbered key: random_case1, random_case2 and so on.
    /// </summary>
    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);

        int tIdx = 0;
        foreach (var xCase in xContent.Elements(RandomCaseKey))
        {
            slotContent[RandomCaseKey + (++tIdx)].Text = xCase.ToString();
               
        }
    }

    /// <summary>
    /// The layer is clamped to at least 1 and kept as the healing cap. Every other parameter with
    /// non-empty text is parsed as a serialized case with its stored weight, and then the first
    /// target is chosen.
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        all.Add(this);
        this.layer = info["layer"].Int;
        layer = Mathf.Max(1, layer);

        initalLayer = layer;

        mbdAni.SetInit(layer);
        
        
        this.OnSetup(slot, ItemColor.Unknown);

        cases = info.parameters.Where(x => !x.name.Equals("layer"))
            .Where(p => !string.IsNullOrEmpty(p.Text))
            .Select(p => SlotContent.Deserialize(XElement.Parse(p.Text)))
            .Select(s => new RandomBoxCase()
            {
                content = s,
                weight = s[weight_parameter].Float
            }).ToList();

        ChoiceNextContent();


        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if (movingSlotLockMark) movingSlotLockMark.SetActive(isMovingSlotLock);

    }

    public void OnSetup(Slot slot, ItemColor c)
    {
    }

    public bool CanHeal()
    {
        return initalLayer != this.layer&&!destroying;
    }

    /// <summary>
    /// Adds one layer, never going above the starting layer.
    /// </summary>
    public void Heal()
    {
        layer++;
        layer = Mathf.Min(layer, initalLayer);
        mbdAni.SetLayer(layer);
    }

    public Slot GetSlot()
    {
        return slot;
    }
    Dictionary<GameObject, bool> effectState = new Dictionary<GameObject, bool>();
    
    /// <summary>
    /// Must follow EndSlotMovingStart, whose dummy it destroys; it restores the saved effect states
    /// and turns the mask off.
    /// </summary>
    public void EndSlotMovingFinish() //움직임 슬롯에서 이동이 끝나면 호출.
    {
        Destroy(dummy.gameObject);
        foreach (var item in effectState)
        {
            item.Key.SetActive(item.Value);
        }

        effectState.Clear();

        if (bodyMask)
        {
            bodyMask.SetMaskInteraction(false);
        }

        dummy = null;
    }

    /// <summary>
    /// Enables mask interaction, records and hides each effect object, and replaces any old dummy
    /// with a fresh body copy whose transform is returned for moving.
    /// </summary>
    public Transform EndSlotMovingStart()
    {
        if (bodyMask)
        {
            bodyMask.SetMaskInteraction(true);
        }

        effectState.Clear();
        if (effectGos != null)
        {
            for (int i = 0; i < effectGos.Length; i++)
            {
                effectState.Add(effectGos[i], effectGos[i].activeSelf);
                effectGos[i].SetActive(false);
            }
        }

        if (dummy)
        {
            Destroy(dummy.gameObject);
        }

        dummy = Instantiate(bodyRoot);
        return dummy ? dummy.transform : null;
    }

    public void BeforeMoving()
    {
    }

    public void AfterMoving()
    {
    }

    public bool IsMovingSlotLockItem()
    {
        return isMovingSlotLock;
    }

    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }
}
