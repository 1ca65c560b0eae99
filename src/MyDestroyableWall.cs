/*
 * A slot modifier holding up to two layered walls, on the slot's top and left sides, that cut the
 * link between the slot and its neighbour on that side. Setup reads wall flags and layer counts
 * from content info, and the static InitalAll then records each part's neighbour and severs the
 * links in both directions. Matches beside a wall, reported through the content-destroyed event,
 * and bomb hits queue sides in dSide. A short delayed coroutine then strips one layer per queued
 * side. When a part loses its last layer the links are restored and both slots are queued in
 * lRequireCulculate, which MyDestroyableWallReaction flushes before killing walls that have no
 * parts left.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;
using Yurowm.GameCore;
using Content = Yurowm.GameCore.Content;

public class MyDestroyableWall : ISlotModifier, INeedToBeSetup, IMyGravityGuard, IMyDestroyableModifier, ILayeredEditorExclusive, IMyMovingSlotExclusive
{
    /// <summary>
    /// One wall on one side: its renderer, its side, the neighbour recorded by SetWallPart, and the
    /// layers left; RemoveWall drops the part when layer reaches zero.
    /// </summary>
    [SerializeField]
    public class WallPart
    {
        public SpriteRenderer wallRender;
        public Side side;
        public Slot nearSlot;
        public int layer;
    }
    [ShowInInspector]
    public List<WallPart> dWallPart = new List<WallPart>();
   
    
    /// <summary>
    /// Filled in OnSetupByContentInfo and emptied in OnKill; InitalAll and the wall reaction
    /// iterate it.
    /// </summary>
    public static List<MyDestroyableWall> all = new List<MyDestroyableWall>();
    /// <summary>
    /// Slots whose neighbour links changed when a wall fell; MyDestroyableWallReaction recalculates
    /// and clears them.
    /// </summary>
    static public List<Slot> lRequireCulculate = new List<Slot>();
    /// <summary>
    /// Only these sides are read from content info, so a wall covers at most the top and left of
    /// its own slot.
    /// </summary>
    public static readonly Side[] sides = new Side[] { Side.top, Side.left};
    /// <summary>
    /// Formatted with the side's enum name, for example Side.top gives "Direction_top".
    /// </summary>
    public static readonly string keyFormat = "Direction_{0}";
    public static readonly string ImagetypeKey = "imagetype";
    public static readonly string layerTKey = "layerTKey";
    public static readonly string layerRKey = "layerRKey";
    
    public int imagetype;
    /// <summary>
    /// Sides queued for the next delayed removal; every add checks Contains first, so one batch
    /// removes at most one layer per side.
    /// </summary>
    List<Side> dSide = new List<Side>();
    /// <summary>
    /// Non-null while a delayed removal is pending; sides queued meanwhile join that batch instead
    /// of starting another.
    /// </summary>
    private Coroutine iDRemove;
    public SpriteRenderer upWallRender;
    public SpriteRenderer rightWallRender;
    public int GetPriority()
    {
        return 0;
    }
    public override void Initialize()
    {
        base.Initialize();
        Project.onSlotContentPrepareToDestroy.AddListener(OnContentDestroyed);
    }
    public override void OnKill()
    {
        if(all.Contains(this))
        {
            all.Remove(this);
        }
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnContentDestroyed);
        base.OnKill();
    }
    /// <summary>
    /// Only plain chips destroyed by matching count; stone chips, bombs, non-chip content, content
    /// with no hit context and content further than one FourSideDistanceTo step are ignored.
    /// </summary>
    void OnContentDestroyed(ISlotContent content)
    {
        if (destroying) { return; }

        if (content.context == null ||content.context.reason != HitReason.Matching) { return; }

        if (!(content is IChip )) { return; }
        if (content is StoneChip || content is IBomb ) { return; }

        if (slot.position.FourSideDistanceTo(content.slot.position) > 1) { return; }

        if (dWallPart.Count <= 0) { return; }
        // A match on the wall's own slot damages every remaining side; a match in a neighbour
        // damages only the part whose recorded neighbour is that slot and still has layers.
        if (content.slot==slot)
        {
            for (int i = dWallPart.Count - 1; i >= 0; i--)
            {
                if (dSide.Contains(dWallPart[i].side)) continue;
                dSide.Add(dWallPart[i].side);
            }
        }
        else
        {
            for (int i = dWallPart.Count-1; i >=0; i--)
            {
                if (dWallPart[i].nearSlot && dWallPart[i].layer > 0 && dWallPart[i].nearSlot == content.slot)
                {
                    // Only the first matching part is taken, since each side has at most one part.
                    if (dSide.Contains(dWallPart[i].side)) break;
                    dSide.Add(dWallPart[i].side);
                    break;
                }
            }
        }

        if(dSide.Count>0 && iDRemove==null)
            iDRemove = StartCoroutine(IDelayRemoveWall());
    }

    /// <summary>
    /// Bomb hits queue wall damage but return 0; a matching hit returns 1 only when it carries an
    /// explosion direction, and it queues nothing here.
    /// </summary>
    public override int Hit(HitContext context, bool isForceDestroy = false)
    {

        if (!isActiveContent) return 0;
        if (destroying) { return 0; }
        if (context == null) { return 0; }

        if (dWallPart.Count <= 0) { return 0; }


        bool isReation = false;

        if (context.reason == HitReason.BombExplosion || context.reason == HitReason.TotalBomb)
        {
            // Without a direction the blast group decides: each part whose recorded neighbour is
            // in the group is queued.
            if (context.explosionDirection == Side.none)
            {
                if (context.group == null) { return 0; }
                for (int i = dWallPart.Count-1; i >=0 ; i--)
                {
                    if(context.group.Contains(dWallPart[i].nearSlot) 
                        && !dSide.Contains(dWallPart[i].side))dSide.Add(dWallPart[i].side);
                }
            }
            else
            {
                // A part is queued when its side equals the blast direction or that direction's
                // MirrorSide, the same mirror used for the neighbour links in RemoveWall.
                for (int i = dWallPart.Count-1; i >=0 ; i--)
                {
                    if (context.explosionDirection.MirrorSide()== dWallPart[i].side
                        || context.explosionDirection ==dWallPart[i].side)
                    {
                        if (!dSide.Contains(dWallPart[i].side)) dSide.Add(dWallPart[i].side);
                    }
                }
            }
        }
        else if (context.reason == HitReason.Matching)
        {
            if(context.explosionDirection!=Side.none) isReation = true;
        }

        if(dSide.Count>0 && iDRemove==null)
            iDRemove = StartCoroutine(IDelayRemoveWall());
        if (!isReation) return 0;
        return 1;
    }

    /// <summary>
    /// The 0.05 s wait lets hits that arrive close together share one batch; clearing dSide and
    /// iDRemove afterwards lets the next hit start a new one.
    /// </summary>
    IEnumerator IDelayRemoveWall()
    {
        yield return new WaitForSeconds(0.05f);
        for (int i = 0; i < dSide.Count; i++)
        {
            RemoveWall(dSide[i]);
        }
        dSide.Clear();
        iDRemove = null;
    }
    /// <summary>
    /// Called at the end of setup, so a slot with no valid wall flags loses the modifier at once,
    /// and again by the reaction after walls fall.
    /// </summary>
    public void CheckandKill()
    {
        if (dWallPart.Count <= 0)
        {
            slot.DetachContent(this);
            base.Kill();
        }
    }
    /// <summary>
    /// Returns false when no part is on that side or it has no layers left; otherwise removes one
    /// layer and returns true.
    /// </summary>
    bool RemoveWall(Side s)
    {
        WallPart selWallPart = null;
        for (int i = dWallPart.Count - 1; i >= 0; i--)
        {
            if (dWallPart[i].side == s)
            {
                selWallPart = dWallPart[i];
                break;
            }
        }
        if (selWallPart == null || selWallPart.layer <= 0)
        {
            return false;
        }
        selWallPart.layer--;
        // Last layer gone: the two slots are linked again both ways through the mirrored side,
        // falling is recalculated, the destroying effect plays, the renderer is destroyed and both
        // slots are queued.
        if (selWallPart.layer <= 0)
        {
            if (slot.lDWallSide.Contains(selWallPart.side))
                slot.lDWallSide.Remove(selWallPart.side);
            dWallPart.Remove(selWallPart);
            Slot neighbour = selWallPart.nearSlot;


            if (neighbour)
            {
                Side selSite = s; 
                Side selOppSite = selSite.MirrorSide();

                neighbour.nearSlot[selOppSite] = slot;
                neighbour.nearStraightSlot[selOppSite] = slot;
                slot.nearSlot[selSite] = neighbour;
                slot.nearStraightSlot[selSite] = neighbour;
                neighbour.CulculateFallingSlot();
                slot.CulculateFallingSlot();
            }
            
            IEffect effect = Content.Emit<IEffect>(destroyingEffect);
            if(effect)
            {
                effect.transform.position = selWallPart.wallRender.transform.position;
                effect.Play();
            }
            Destroy(selWallPart.wallRender.gameObject);

            

            
            // A part with no recorded neighbour queues only this wall's own slot.
            if (!lRequireCulculate.Contains(neighbour)&&neighbour) lRequireCulculate.Add(neighbour);
            if (!lRequireCulculate.Contains(slot)) lRequireCulculate.Add(slot);
        }
        else
        {
            // The sprite is indexed by layers left minus one, for example two layers left shows
            // layerSprite[1].
            selWallPart.wallRender.sprite = MyGameAssistant.main.wallTypeInfo[imagetype].layerSprite[selWallPart.layer - 1];
        }

        return true;
    }
    public override IEnumerator GetAnimationNames()
    {
        yield return "Hit";
    }

    public override IEnumerator GetSoundNames()
    {
        yield return "Hit";
    }

    /// <summary>
    /// Nothing is written or read here; the wall's state comes from content info in
    /// OnSetupByContentInfo.
    /// </summary>
    public override void Serialize(System.Xml.Linq.XElement xContent)
    {
       
    }

    public override void Deserialize(System.Xml.Linq.XElement xContent, SlotContent slotContent)
    {

    }

    /// <summary>
    /// Two passes, so every part records its neighbour from intact links before any link is cut by
    /// RemoveNearSlot.
    /// </summary>
    public static void InitalAll()
    {
        for (int i = all.Count - 1; i >= 0; i--)
        {

            all[i].SetWallPart();
        }
        for (int i = all.Count - 1; i >= 0; i--)
        {

            all[i].RemoveNearSlot();
        }
    }
    /// <summary>
    /// Parts with no neighbour on their side keep nearSlot null.
    /// </summary>
    void SetWallPart()
    {
        for (int i = 0; i < dWallPart.Count; i++)
        {
            var neighbour = slot.nearSlot[dWallPart[i].side];
            if (neighbour)
            {
                dWallPart[i].nearSlot = neighbour;
            }
        }
    }

    /// <summary>
    /// Nulls both nearSlot and nearStraightSlot in both directions, so neither slot sees the other
    /// across the wall.
    /// </summary>
    void RemoveNearSlot()
    {
        for (int i = 0; i < dWallPart.Count; i++)
        {
            var neighbour = slot.nearSlot[dWallPart[i].side];
            var selSite = dWallPart[i].side;
            if (neighbour)
            {
                slot.nearSlot[selSite] = null;
                slot.nearStraightSlot[selSite] = null;

                var selOppSite = selSite.MirrorSide();

                neighbour.nearSlot[selOppSite] = null;
                neighbour.nearStraightSlot[selOppSite] = null;
            }
        }
    }

    /// <summary>
    /// A part is created only when its Direction flag is true and the slot has a straight neighbour
    /// on that side. Its layer count is clamped to at least 1, so 0 becomes 1. The left part uses
    /// rightWallRender and layerRKey.
    /// </summary>
    public void OnSetupByContentInfo(Slot slot, SlotContent info)
    {
        all.Add(this);
        imagetype = info[ImagetypeKey].Int;
        // Both renderers stay hidden unless a part is created for them below.
        upWallRender.gameObject.SetActive(false);
        rightWallRender.gameObject.SetActive(false);

        foreach (var x in sides)
        {
            string key = string.Format(keyFormat, x.ToString());
            if (info.HasParameter(key) && info[key].Bool)
            {
                if (slot.lDWallSide == null) slot.lDWallSide = new List<Side>();
                switch (x)
                {
                    case Side.top:
                        {
                            if (slot.nearStraightSlot[Side.top])
                            {
                                if (!info.HasParameter(layerTKey)) Debug.LogError("wall의 layer가 셋팅되지 않았다" + x);
                                int wallLayer = info[layerTKey].Int;
                                wallLayer=Mathf.Max(1, wallLayer);
                                upWallRender.sprite = MyGameAssistant.main.wallTypeInfo[imagetype].layerSprite[wallLayer-1];
                                upWallRender.gameObject.SetActive(true);
                                dWallPart.Add(new WallPart() { layer = wallLayer, side = Side.top , nearSlot=null, wallRender=upWallRender});
                                slot.lDWallSide.Add(Side.top);
                            }
                            break;
                        }
                    case Side.left:
                        {
                            if (slot.nearStraightSlot[Side.left])
                            {
                                if (!info.HasParameter(layerRKey)) Debug.LogError("wall의 layer가 셋팅되지 않았다" + x);
                                int wallLayer = info[layerRKey].Int;
                                wallLayer = Mathf.Max(1, wallLayer);
                                rightWallRender.sprite = MyGameAssistant.main.wallTypeInfo[imagetype].layerSprite[wallLayer - 1];
                                rightWallRender.gameObject.SetActive(true);
                                dWallPart.Add(new WallPart() { layer = wallLayer, side = Side.left, nearSlot = null, wallRender = rightWallRender });
                                slot.lDWallSide.Add(Side.left);
                            }
                            break;

                        }
                }
                
            }
        }
        // Kills the modifier right away if no part was created.
        CheckandKill();
    }

    public void OnSetup(Slot slot, ItemColor c) { }
    /// <summary>
    /// Returns the sides of the remaining parts, or null rather than an empty list when none
    /// remain.
    /// </summary>
    public List<Side> GetPDirection()
    {
        if(dWallPart.Count<=0) return null;
        else return dWallPart.Select(x=>x.side).ToList();
    }
}
