/*
 * A layered blocker that loses layers when chips are matched beside it. When its last layer goes,
 * it spawns one item picked by weight from a list of cases read from level data. Initialize
 * subscribes to project events and OnKill removes those subscriptions. OnContentDestroyed turns a
 * matching destruction in a straight-neighbour slot into slot.HitAndScore, and Hit records how
 * many hits the match deals. IChangeLayer flies axe effects, then lowers the layer or destroys the
 * block, and Destroying waits for the destroy animation before SpawnRandomItem places the chosen
 * item in this slot.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

public class MyRandomBox : IBlock, ILayered, IDestroyable, INeedToBeSetup,IMyMovingSlotItem,ILayeredEditorExclusive,IMyGetIcon,IMyBlockHitProcess,ISounded
{
    /// <summary>
    /// Parameter name for the sprite set index; it is written as an attribute and excluded when
    /// cases are collected from parameters.
    /// </summary>
    public static string ImagetypeKey = "imagetype";
    /// <summary>
    /// XML element name of each serialized case; Deserialize also uses it as a prefix, giving
    /// parameter names random_case1, random_case2 and so on.
    /// </summary>
    public static string RandomCaseKey = "random_case";
    public static int layerImageTypeIndex = 3;
    /// <summary>
    /// Stored inside each case's own SlotContent so the weight travels with the case through
    /// serialization.
    /// </summary>
    public const string weight_parameter = "_boxweight";

    /// <summary>
    /// One candidate spawn item with a relative weight. Serialize writes the weight into the
    /// content's _boxweight parameter before serializing, and OnSetupByContentInfo reads it back
    /// from there.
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

    [SerializeField] private SpriteRenderer blockRender;
    [SerializeField] private GameObject destroyEffect;
    [SerializeField] private GameObject layerDownEffect;

    public int layer { get; set; }
    public int imagetype { get; set; }

    /// <summary>
    /// Match id last accepted by CanHit; starting at -1 lets the first call pass.
    /// </summary>
    private int matchData = -1;
    /// <summary>
    /// Set by Hit and cleared at the end of IChangeLayer, so further hits and neighbour
    /// destructions are ignored while one hit is still animating.
    /// </summary>
    private bool isHitted;
    private WaitForSeconds wfs = new WaitForSeconds(.1f);
    [ContentSelector]
    public MyGeneratorExtendedEffect rocketEffect;

    /// <summary>
    /// hitCount and tLife are a snapshot taken by Hit and consumed and reset by IChangeLayer.
    /// </summary>
    private int hitCount;
    private int tLife;

    /// <summary>
    /// Slot the axe effects start from; null means the layer drops without effects.
    /// </summary>
    private Slot destroyStartSlot;

    [SerializeField]
    private MyBlockRandomAni randomAni;

    /// <summary>
    /// Ensures SpawnRandomItem places at most one item.
    /// </summary>
    private bool isDestroyed;

    public int destroyReward { get { return 6; } }

    public int destroyLayerReward { get { return 1; } }
    [System.NonSerialized]
    public List<RandomBoxCase> cases = new List<RandomBoxCase>();
    public override bool CanItContainChip()
    {
        return false;
    }

    [ContentSelector]
    public MyAxeEffect axeEffect;

    /// <summary>
    /// Upper bound for layer: setup clamps it to 1..4, and sprites are looked up at layer - 1, so
    /// indexes 0..3.
    /// </summary>
    public int GetLayerCount()
    {
        return 4;
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Awake";
        yield return "LayerDown";
        yield return "Destroying";
    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "Awake";
    }

    public override void Initialize()
    {
        // Cached for the slot-moving methods, which toggle its mask interaction.
        bodyMask = bodyRoot.GetComponent<MySpriteRendererMaskInterAction>();
        // Listeners are removed in OnKill.
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
        Project.onMySessionStart.AddListener(OnMySessionStart);
        base.Initialize();
    }

    public override void OnKill()
    {
        if (dummy)
        {
            Destroy(dummy.gameObject);
        }
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
        Project.onMySessionStart.RemoveListener(OnMySessionStart);
        base.OnKill();
    }
    private void OnPlayingModeChanged(PlayingMode m)
    {
        
    }

    private void OnMySessionStart()
    {
        // The intro effect is skipped when the session design has deep set.
        if (!SessionInfo.current.design.deep)
        {
            StartCoroutine(IStartEffect());
        }
    }

    /// <summary>
    /// Holds gravity by adding this block to gravityLockers, then every 0.2 s flies one icon per
    /// case from a random point outside the field into the box. Gravity is released once all icons
    /// are done.
    /// </summary>
    IEnumerator IStartEffect()
    {
        WaitForSeconds wfs = new WaitForSeconds(.2f);
        ISlotContent.gravityLockers.Add(this);
        Vector3 fieldLOutSide = MonoBehaviourAssistant<FieldAssistant>.main.GetFieldPositionRandomOutSide();
        List<MyGeneratorExtendedEffect> effects = new List<MyGeneratorExtendedEffect>();
        foreach (var boxCase in cases)
        {
            SlotContent c = boxCase.content.Clone();
            ISlotContent prefab = Content.GetPrefab<ISlotContent>(c.name);
            if (!prefab)
            {
                Debug.LogError(this.name + " " +slot.position+"  IStartEffect    !chip  " +c.name);
                continue;
            }
            prefab.name = c.name;
            ItemColor color = ItemColor.Uncolored;
            IColored colored = prefab as IColored;
            if (colored != null)
            {
                // Colour is resolved for colored prefabs or cases with an explicit color: a
                // physical colour present in the session colour mask is mapped through it,
                // otherwise a random mask colour is used.
                if (colored.color.IsColored() || c.HasParameter("color"))
                {
                    LevelParameter p = c["color"];
                    if (p.ItemColor.IsPhysicalColor() && SessionInfo.current.colorMask.ContainsKey(p.ItemColor))
                    {
                        color= SessionInfo.current.colorMask[p.ItemColor];
                    }
                    else
                    {
                        color = SessionInfo.current.colorMask.Values.GetRandom();
                    }
                }
            }

            MyGeneratorExtendedEffect effect = Content.Emit(rocketEffect);
            effect.SetSprite(Content.GetPrefab<ISlotContent>(c.name).GetContentIcon(color));
            effect.transform.position = fieldLOutSide;
            effect.SetTarget(transform);
            effect.Play();
            effect.onReach += () =>
            {
                
            };
            effects.Add(effect);
            yield return wfs;
        }
        // Waits while any emitted effect is still alive (a finished one goes back to the pool).
        while (effects.Contains(x=>x.isAlive))
        {
            yield return wfs;
        }
        
        ISlotContent.gravityLockers.Remove(this);
        yield return null;
    }

    /// <summary>
    /// Returns true only the first time it sees a given rule.matchDate, recording that value.
    /// </summary>
    private bool CanHit()
    {
        if (matchData == SessionInfo.current.rule.matchDate)
        {
            return false;
        }

        matchData = SessionInfo.current.rule.matchDate;
    
        return true;
    }
    /// <summary>
    /// Converts the destruction of an ordinary chip by matching in a straight-neighbour slot into a
    /// hit on this slot, unless this block is busy, destroying or already has no layers.
    /// </summary>
    private void OnContentDestroyed(ISlotContent content)
    {
        if (isHitted)
        {
            return;
        }

        if (destroying)
        {
            return;
        }

        if (layer <= 0)
        {
            return;
        }

        if ( content.context==null || content.context.reason != HitReason.Matching)
        {
            return;
        }
        if (!(content is IChip))
        {
            return;
        }

        // Stones and bombs do not count, even when matched.
        if (content is StoneChip || content is IBomb)
        {
            return;
        }

        // Only a chip whose straight neighbours include this slot can hit the block.
        if (!content.slot.nearStraightSlot.ContainsValue(slot))
        {
            return;
        }

        slot.HitAndScore(content.context);
    }
    /// <summary>
    /// Returns 0 and ignores the hit when the block is inactive, destroying, out of layers, already
    /// mid-hit, or given no context or group. Otherwise it snapshots the layer and the hit count,
    /// then defers to base.Hit.
    /// </summary>
    public override int Hit(HitContext context, bool isForceDestroy = false)
    {
        if (!isActiveContent)
        {
            return 0;
        }
        if (destroying)
        {
            return 0;
        }

        if (layer <= 0)
        {
            return 0;
        }
        if (context == null || context.group == null)
        {
            return 0;
        }
        if (isHitted)
        {
            return 0;
        }
        isHitted = true;


        tLife = layer;
        if (context.reason == HitReason.Matching)
        {
            destroyStartSlot = context.myStartSlot;
            // Counts the match cells that are this slot or its straight neighbours. For example, a
            // three-in-a-row with two cells beside the box gives hitCount 2.
            hitCount = context.group.Count(s => s == slot || slot.nearStraightSlot.Values.Contains(s));
        }
        else
        {
            destroyStartSlot = null;
            // Any non-matching hit removes exactly one layer.
            hitCount = 1;
        }

        return base.Hit(context,false);
    }

    /// <summary>
    /// Negative values are ignored; otherwise the layer change runs as a coroutine.
    /// </summary>
    public void OnChangeLayer(int layer)
    {
        if (layer < 0)
        {
            return;
        }
        
        StartCoroutine(IChangeLayer(layer));
    }
    /// <summary>
    /// When the hit came from a match, emits one axe per hit every 0.1 s from the match start slot
    /// in its colour. It then waits until every axe's onReach has fired before applying tLife -
    /// hitCount.
    /// </summary>
    IEnumerator IChangeLayer(int _layer)
    {
        int tHit = hitCount;
        int reachCount = 0;
        if (destroyStartSlot && tHit > 0)
        {
            for (int i = 0; i < tHit; i++)
            {
                MyAxeEffect effect = Content.Emit(axeEffect);
                effect.SetChipColor(destroyStartSlot.color);
                effect.transform.position = destroyStartSlot.transform.position;
                effect.SetTarget(slot.transform);
                effect.Play();
                effect.onReach += () =>
                {
                    reachCount++;
                };

                yield return wfs;
            }
            // Loops until every emitted axe has reported reaching the block.
            while (tHit != reachCount)
            {
                yield return null;
            }
        }
        // For example, layer 3 with hitCount 2 leaves 1, while layer 1 with hitCount 2 gives -1,
        // which is clamped to 0 and destroys the block.
        layer = tLife - hitCount;
        layer = Mathf.Max(0, layer);
        // Clearing these lets the next match hit the block again.
        isHitted = false;
        tLife = hitCount = 0;
        destroyStartSlot = null;
        if (layer > 0)
        {
            sound.Play("LayerDown");
            // Sprites are indexed from 0, so layer 1 uses layerSprite[0].
            blockRender.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.randomBlockInfo[imagetype].layerSprite[layer - 1];
            randomAni.SetState(MyRandomAniBase.StateType.Hit);
            if (layerDownEffect)
            {
                MySpawnPool.main.GetItem(MySpawnPool.ItemType.Other, layerDownEffect).position = transform.position;
            }
        }
        else
        {
            sound.Play("Destroying");
            randomAni.SetState(MyRandomAniBase.StateType.Destroy);

            if (destroyEffect)
            {
                MySpawnPool.main.GetItem(MySpawnPool.ItemType.Other, destroyEffect).position = transform.position;
                
            }
            MyDestroy();
        }
    }

    /// <summary>
    /// Counts a Sandwich daily quest step, waits for the destroy animation, then spawns the chosen
    /// item.
    /// </summary>
    public IEnumerator Destroying()
    {
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.Sandwich, 1);
        yield return StartCoroutine(randomAni.ICheckDestroyAniFinish());
        
        SpawnRandomItem();
    }

    /// <summary>
    /// Reads layer, clamped to 1..4 (0 becomes 1, 7 becomes 4), and the image type. Every other
    /// parameter with non-empty text is parsed as an XML SlotContent to become a case weighted by
    /// its _boxweight value.
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        layer = info["layer"].Int;
        layer = Mathf.Min(GetLayerCount(), Mathf.Max(1, layer));
        imagetype = info[ImagetypeKey].Int;
        blockRender.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.randomBlockInfo[imagetype].layerSprite[layer - 1];
        cases =
            info.parameters.Where(x => !x.name.Equals(ImagetypeKey) && !x.name.Equals("layer")).Where(p => !string.IsNullOrEmpty(p.Text))
                .Select(p => SlotContent.Deserialize(XElement.Parse(p.Text)))
                .Select(s => new RandomBoxCase() {content = s, weight = s[weight_parameter].Float})
                .ToList();
        isMovingSlotLock = info["IsMSlotLock"].Bool;
        if (movingSlotLockMark)
        {
            movingSlotLockMark.SetActive(isMovingSlotLock);
        }
    }

    /// <summary>
    /// Writes layer and image type as attributes plus one random_case child element per case.
    /// </summary>
    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("layer", layer));
        xContent.Add(new XAttribute(ImagetypeKey, imagetype));
        foreach (var c in cases)
        {
            xContent.Add(c.Serialize());
        }
    }

    /// <summary>
    /// Each random_case element's XML text is stored as random_case1, random_case2 and so on
    /// (pre-increment starts at 1), which OnSetupByContentInfo later parses back into cases.
    /// </summary>
    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        slotContent[ImagetypeKey].Int = int.Parse(xContent.Attribute(ImagetypeKey).Value);
        int index = 0;
        foreach (var element in xContent.Elements(RandomCaseKey))
        {
            slotContent[RandomCaseKey + (++index)].Text = element.ToString();
        }
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
    }

    /// <summary>
    /// Weighted roulette pick. With weights 1 and 3, total is 4; r = 2.5 becomes 1.5 after the
    /// first case and -1.5 after the second, so the second case spawns. A zero total gives r = 0,
    /// which picks the first case.
    /// </summary>
    void SpawnRandomItem()
    {
        if (isDestroyed)
        {
            return;
        }
        isDestroyed = true;
        if (cases.Count==0)
        {
            return;
        }
        float total = cases.Sum(c => c.weight);
        float r = Random.Range(0, total);
        foreach (var selCase in cases)
        {
            r -= selCase.weight;
            if (r <= 0)
            {
                SlotContent c = selCase.content.Clone();
                if(!Content.GetPrefab<ISlotContent>(c.name))
                {
                    Debug.LogError(this.name + " " + slot.position+"  SpawnRandomItem    !spawnContent  " + c.name);
                    return;
                }
                ISlotContent chip =  Content.Emit<ISlotContent>(c.name);
                if (!chip)
                {
                    Debug.LogError(this.name + " " + slot.position+"  SpawnRandomItem    !spawnContent  " + c.name);
                    return;
                }
                chip.name = c.name;
                IColored colored = chip as IColored;
                if (colored != null)
                {
                    // Rewrites the case's color parameter to the session colour before setup, so
                    // the spawned chip takes the mapped or random colour.
                    if (colored.color.IsColored() || c.HasParameter("color"))
                    {
                        LevelParameter p = c["color"];
                        if (p.ItemColor.IsPhysicalColor() && SessionInfo.current.colorMask.ContainsKey(p.ItemColor))
                        {
                            p.ItemColor = SessionInfo.current.colorMask[p.ItemColor];
                        }
                        else
                        {
                            p.ItemColor = SessionInfo.current.colorMask.Values.GetRandom();
                        }
                    }
                }

                // The item replaces the box in its slot and is parented to the slot's transform.
                chip.transform.position =slot.transform.position;
                slot.AttachContent(chip);
                chip.transform.SetParent(slot.transform);
                chip.slot = slot;
                if (chip is INeedToBeSetup)
                {
                    (chip as INeedToBeSetup).OnSetupByContentInfo(slot, c);
                }

                // Coin chips are hit at once with a null context as soon as they appear.
                if (chip is MyCoinChip)
                {
                    chip.Hit(null);
                }
                return;
            }
        }
    }

    /// <summary>
    /// Undoes EndSlotMovingStart: destroys its dummy, restores each effect object's saved active
    /// state and turns mask interaction off. It expects a dummy to exist.
    /// </summary>
    public void EndSlotMovingFinish()
    {
        Destroy(dummy.gameObject);
        foreach (var pair in effectState)
        {
            pair.Key.SetActive(pair.Value);
        }

        effectState.Clear();
        if (bodyMask)
        {
            bodyMask.SetMaskInteraction(false);
        }

        dummy = null;
    }


    /// <summary>
    /// Turns mask interaction on, then records and hides every effect object. It replaces any old
    /// dummy with a copy of bodyRoot and returns that copy's transform for the moving animation.
    /// </summary>
    public Transform EndSlotMovingStart()
    {
        if (bodyMask)
        {
            bodyMask.SetMaskInteraction(true);
        }

        effectState.Clear();
        if (effectGos !=null)
        {
            for (int i = 0; i < effectGos.Length ; i++)
            {
                effectState.Add(effectGos[i],effectGos[i].activeSelf);
                effectGos[i].SetActive(false);
            }
        }

        if (dummy)
        {
            Destroy(dummy.gameObject);
        }
        dummy = Instantiate(bodyRoot);
        if (dummy)
        {
            return dummy.transform;
        }
        return null;
    }

    public void BeforeMoving()
    {
        
    }

    public void AfterMoving()
    {
        
    }


    /// <summary>
    /// Active state of each effect object before a slot move, restored afterwards.
    /// </summary>
    private Dictionary<GameObject,bool> effectState = new Dictionary<GameObject, bool>();
    [SerializeField]
    private GameObject[] effectGos;
    private MySpriteRendererMaskInterAction bodyMask;
    /// <summary>
    /// Copy of bodyRoot used during slot moves; OnKill also destroys it.
    /// </summary>
    private GameObject dummy;
    [SerializeField]
    private GameObject bodyRoot;

    [SerializeField]
    private GameObject movingSlotLockMark;
    /// <summary>
    /// Read from the IsMSlotLock parameter during setup, where it also toggles movingSlotLockMark.
    /// </summary>
    private bool isMovingSlotLock;
    public bool IsMovingSlotLockItem()
    {
        return isMovingSlotLock;
    }
    [SerializeField] private Sprite icon;

    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }
}
