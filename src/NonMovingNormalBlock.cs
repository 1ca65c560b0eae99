/*
 * A layered blocker hit by chips matched in straight-neighbour slots, which flies axe effects from
 * the match start before lowering its layer or destroying itself. Initialize and OnKill add and
 * remove the event subscriptions. Hit snapshots the current layer and how many match cells touch
 * this block, and IChangeLayer applies that count once every axe has landed. Layer and image type
 * come from level data and round-trip as XML attributes.
 */
using System.Collections;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;

public class NonMovingNormalBlock : IBlock, ILayered, IDestroyable, INeedToBeSetup,IMyGetIcon,ILayeredEditorExclusive,IMyBlockHitProcess,ISounded,IAnimated
{
    public static string ImagetypeKey = "imagetype";
    public static int layerImageTypeIndex = 3;

    [SerializeField] private SpriteRenderer blockRender;
    public override void Initialize()
    {
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
        Project.onPlayingModeChanged.AddListener(OnPlayingModeChanged);
        base.Initialize();
    }

    public override void OnKill()
    {
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        Project.onPlayingModeChanged.RemoveListener(OnPlayingModeChanged);
        base.OnKill();
    }

    public int layer { get; set; }
    public int imagetype { get; set; }
    private int matchData = -1;
    private bool isHitted;
    private WaitForSeconds wfs = new WaitForSeconds(.1f);

    private int hitCount;
    private int tLife;

    private Slot destroyStartSlot;

    /// <summary>
    /// Reward values are fixed: 3 for destroying the block, 1 per layer.
    /// </summary>
    public int destroyReward { get { return 3; } }

    public int destroyLayerReward { get { return 1; } }

    public override bool CanItContainChip()
    {
        return false;
    }

    [ContentSelector]
    public MyAxeEffect axeEffect;

    /// <summary>
    /// Evaluates to 4; layerImageTypeIndex is used only here.
    /// </summary>
    public int GetLayerCount()
    {
        return layerImageTypeIndex + 1;
    }
    private void OnPlayingModeChanged(PlayingMode m)
    {
        
    }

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
    /// Turns the destruction of a matched ordinary chip in a straight-neighbour slot into a hit on
    /// this slot; stones, bombs, non-matching reasons and a busy or layerless block are skipped.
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

        if (content is StoneChip || content is IBomb)
        {
            return;
        }

        if (!content.slot.nearStraightSlot.ContainsValue(slot))
        {
            return;
        }

        slot.HitAndScore(content.context);
    }
    /// <summary>
    /// Returns 0 for ignored hits (inactive, destroying, no layers, no context or group, already
    /// mid-hit). It sets isHitted so the rest of the same match is ignored until IChangeLayer
    /// finishes.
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
            // Counts match cells that are this slot or touch it: an L-shaped five-cell match with
            // three cells beside the block gives hitCount 3.
            hitCount = context.group.Count(s => s == slot || slot.nearStraightSlot.Values.Contains(s));
        }
        else
        {
            // Hits from other reasons remove exactly one layer.
            destroyStartSlot = null;
            hitCount = 1;
        }

        return base.Hit(context,false);
    }

    public void OnChangeLayer(int layer)
    {
        if (layer < 0)
        {
            return;
        }
        
        StartCoroutine(IChangeLayer(layer));
    }

    /// <summary>
    /// Emits one axe per hit every 0.1 s from the match start slot, waits for every onReach, then
    /// subtracts the hit count from the layer snapshot, clamped at 0.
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
            while (tHit != reachCount)
            {
                yield return null;
            }
        }
        // For example, layer 2 hit by 3 gives -1, which is clamped to 0 and takes the destroy
        // branch.
        layer = tLife - hitCount;
        layer = Mathf.Max(0, layer);
        isHitted = false;
        tLife = hitCount = 0;
        destroyStartSlot = null;
        if (layer > 0)
        {
            sound.Play("LayerDown");
            // The clip and sound names match those listed by GetAnimationNames and GetSoundNames.
            animator.Play("LayerDown");
            blockRender.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.nonMovableBlockInfo[imagetype].layerSprite[layer - 1];
        }
        else
        {
            sound.Play("Destroying");
            animator.Play("Destroying");
            MyDestroy();
        }
    }

    /// <summary>
    /// Counts a Sandwich daily quest step and waits one frame; it spawns nothing.
    /// </summary>
    public IEnumerator Destroying()
    {
        DailyQuestManager.main.AddQuestCount(DailyQuestManager.QuestTarget.Sandwich, 1);
        yield return null;
    }

    /// <summary>
    /// Layer is only raised to at least 1, with no upper clamp. The sprite at layer - 1 must exist
    /// in the image type's layerSprite list.
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        layer = info["layer"].Int;
        layer = Mathf.Max(1, layer);
        imagetype = info[ImagetypeKey].Int;
        blockRender.sprite = MonoBehaviourAssistant<MyGameAssistant>.main.nonMovableBlockInfo[imagetype].layerSprite[layer - 1];
    }

    public override void Serialize(XElement xContent)
    {
        xContent.Add(new XAttribute("layer", layer));
        xContent.Add(new XAttribute(ImagetypeKey, imagetype));
    }

    /// <summary>
    /// Copies the layer and image type attributes into parameters; a missing attribute throws when
    /// .Value is read.
    /// </summary>
    public override void Deserialize(XElement xContent, SlotContent slotContent)
    {
        slotContent["layer"].Int = int.Parse(xContent.Attribute("layer").Value);
        slotContent[ImagetypeKey].Int = int.Parse(xContent.Attribute(ImagetypeKey).Value);
    }

    public void OnSetup(Slot slot, ItemColor c)
    {
    }

    public override IEnumerator GetAnimationNames()
    {
        yield return "LayerDown";
        yield return "Destroying";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "LayerDown";
        yield return "Destroying";
    }

    [SerializeField]
    private Sprite icon;
    public Sprite GetIcon(ItemColor c)
    {
        return icon;
    }
}
