/*
 * A level extension that builds moving-slot chains from level data and handles their mask visuals.
 * Setup clears each slot's moving-slot flags. It then walks from every slot marked StartKey in the
 * direction its data marks. Along the way it tags and rotates slots, places direction guides, and
 * links each slot's nextMovingSlot. Closed loops lose their start and end flags; open chains get
 * start and end masks. The chains are kept in the static lMovingSlotChain, which
 * MovingSlotReaction reads. Initialize creates a mask camera control under the game camera. Once
 * the session starts, camera events toggle the mask and scroll it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class MyMovingSlot : ILevelExtension, ISounded
{
    /// <summary>
    /// Shared static state, cleared in Setup and in OnKill.
    /// </summary>
    public static List<List<Slot>> lMovingSlotChain = new List<List<Slot>>();

    /// <summary>
    /// Set in Initialize and cleared in OnKill; other classes treat null as "no moving slots in
    /// this level".
    /// </summary>
    public static MyMovingSlot main;

    [SerializeField]
    Texture maskTexture;

    [ContentSelector]
    public SlotRenderer slotRenderer;

    [ContentSelector]
    public Transform chipRenderMaskStart;

    [ContentSelector]
    public Transform chipRenderMaskEnd;

    [ContentSelector]
    public MovingSlotDirectionGuide mGuid;

    [SerializeField]
    int renderLayer;

    public Material defaultSpriteMaterial;
        

    /// <summary>
    /// Reads from the emitted mask control, so it is valid only after Initialize.
    /// </summary>
    public Material maskedMaterial { get { return mCtrl.maskMaterial; } }

    [ContentSelector]
    public MyMaskCamControl maskCamControl;
    MyMaskCamControl mCtrl;
    
    
    public ContentSound sound;
    public static string StartKey = "StartKey";
    public static string EndKey = "EndKey";
    bool isSessionStarted;
    public override void Initialize()
    {
        base.Initialize();

        sound = GetComponent<ContentSound>();
        Project.onMySessionStart.AddListener(OnMySessionStart);

        main = this;

        // The emitted control is parented to the game camera so the mask follows the camera.
        mCtrl = Yurowm.GameCore.Content.Emit(maskCamControl);
        mCtrl.transform.SetParent(GameCamera.main.transform);
        mCtrl.transform.Reset();


        GameCamera.main.OnShowFieldRoutine += OnGameCameraMove;
        GameCamera.main.OnMoveDeltaPercent += OnMoveDeltaPercent;
    }

    private void OnGameCameraMove(bool isMoveStart)
    {
        // Camera events are ignored until OnMySessionStart sets the flag.
        if (!isSessionStarted)
            return;
        mCtrl.SetActivate(isMoveStart);
    }

    private void OnMoveDeltaPercent(float deltaMove)
    {
        if (!isSessionStarted)
            return;
        Material mat = mCtrl.maskMaterial;

        // The offset builds up across calls. For example, y of 0.2 with a delta of 0.05 becomes
        // 0.25.
        Vector2 offset = mat.GetTextureOffset("_AlphaTex");

        Debug.Log(deltaMove + " " + offset);
        offset.y += deltaMove;
        mat.SetTextureOffset("_AlphaTex", offset);
    }

    private void OnMySessionStart()
    {
        isSessionStarted = true;
        mCtrl.SetMask(0.1f);
    }

    public override void OnKill()
    {
        main = null;

        lMovingSlotChain.Clear();
        Project.onMySessionStart.RemoveListener(OnMySessionStart);
        GameCamera.main.OnShowFieldRoutine -= OnGameCameraMove;
        GameCamera.main.OnMoveDeltaPercent -= OnMoveDeltaPercent;
        base.OnKill();
    }

    bool CheckAnyParam(SlotExtension sEx)
    {
        // Returns true when the extension has no parameter named after any straight side, meaning
        // the slot gives no direction.
        return false == sEx.parameters.Contains(p => Yurowm.GameCore.Utils.straightSides.Any(y => y.ToString() == p.name));
    }
    public override void Setup(ILevelExtension.LevelExtensionInfo info)
    {
        lMovingSlotChain.Clear();
        // Resets every slot so flags from an earlier Setup do not carry over.
        Slot.all.Values.ForEach(x => 
        { 
            x.isMovingSlot = false; 
            x.nextMovingSlot = null; 
            x.isStartMovingSlot = false; 
            x.isEndMovingSlot = false; 
        });
        foreach(var slot in Slot.all.Values)
        {
            var slotEx = info.GetSlot(slot.position);
            if(slotEx!=null && slotEx[StartKey].Bool)
            {
                // A start slot already inside a chain means two flows overlap; this is logged, but
                // the walk goes on.
                if (slot.isMovingSlot)
                    Debug.LogError(" 무빙슬롯의 흐름이 겹쳐져 있다 확인해보자 "+ slot.position);
                List<Slot> chain = new List<Slot>();
                slot.isStartMovingSlot = true;
                Slot startSlot = slot;
                Slot prevSlot = slot;
                Slot deltaSlot = slot;
                bool loop = true;
                while (loop)
                {
                    // Uses the first side, in straightSides order, whose parameter is true; other
                    // marked sides are ignored.
                    foreach (var y in Yurowm.GameCore.Utils.straightSides)
                    {
                        if (slotEx[y.ToString()].Bool)
                        {
                            chain.Add(deltaSlot);
                            deltaSlot.isMovingSlot = true;
                            deltaSlot.movingDirection = y;
                            deltaSlot.movingSlotRoot.localEulerAngles = Vector3.forward * Yurowm.GameCore.Utils.ToAngle(y);
                            MovingSlotDirectionGuide mDGuide = Content.GetItem<MovingSlotDirectionGuide>(mGuid.name);
                            // Gives the guide its incoming side (the previous slot's direction
                            // mirrored) and its outgoing side. At the start slot, prevSlot is this
                            // slot, whose direction was just set to y.
                            mDGuide.SetDirection(prevSlot.movingDirection.MirrorSide(), y);
                            deltaSlot.LocateMovingSlotEffect(mDGuide);

                            // The presence of EndKey is enough, whatever its value. The chain
                            // closes here and points back to the start.
                            if (slotEx.HasParameter(EndKey))
                            {
                                deltaSlot.isEndMovingSlot = true;
                                deltaSlot.nextMovingSlot = startSlot;
                                loop = false;
                                break;
                            }

                            var next = deltaSlot[y];
                            if (next != null)
                            {
                                slotEx = info.GetSlot(next.position);
                                // The chain ends if the next slot has no data, gives no direction,
                                // or is the start slot already in the chain. The end slot links
                                // back to the start.
                                if (slotEx == null || CheckAnyParam(slotEx) || ( chain.Contains(next)&& next.isStartMovingSlot ) )
                                {
                                    deltaSlot.isEndMovingSlot = true;
                                    deltaSlot.nextMovingSlot = startSlot;
                                    loop = false;
                                    break;
                                }
                                deltaSlot.nextMovingSlot = next;
                            }
                            else
                            {
                                // The board edge ends the chain, and the end slot links back to
                                // the start.
                                deltaSlot.isEndMovingSlot = true;
                                deltaSlot.nextMovingSlot = startSlot;
                                loop = false;
                            }
                            prevSlot = deltaSlot;
                            deltaSlot = next;
                            // The break restarts the side search on the next slot, using its data
                            // loaded above.
                            break;
                        }
                    }
                    // If no direction parameter matched, loop stays true with nothing advanced;
                    // this check stops an endless loop when the next slot or its data is missing,
                    // or its data names no direction.
                    if(loop)
                    {
                        if(slotEx==null || deltaSlot == null || !Yurowm.GameCore.Utils.straightSides.Any(y => slotEx[y.ToString()].Bool))
                        {
                            Debug.LogError(" 4방향 모두 검색했는데 loop가 여전히 true이고 다음 슬롯이 검색안되었거나 확장이 검색되지 않았다면 오류이다");
                            // Returning here skips the rest of Setup: the current chain and any
                            // later chains are not added, and the slot renderer is not built.
                            return;
                        }
                    }
                }
                var lastSlot = chain[chain.Count - 1];
                // If the last slot's neighbor in its direction is the first slot, the chain is a
                // closed loop. Start and end flags are cleared, so no masks are made.
                if (lastSlot.nearStraightSlot[lastSlot.movingDirection] == chain[0])
                {
                    for (int i = 0; i < chain.Count; i++)
                    {
                        chain[i].isStartMovingSlot = false;
                        chain[i].isEndMovingSlot = false;
                    }
                }
                else
                {
                    for (int i = 0; i < chain.Count; i++)
                    {
                        if (chain[i].isStartMovingSlot)
                            CreateMask(chain[i], true);
                        if (chain[i].isEndMovingSlot)
                            CreateMask(chain[i], false);
                    }
                }
                lMovingSlotChain.Add(chain);
            }
        }
        // 여기서는 색을 칠한다

        var sRenderer = Yurowm.GameCore.Content.Emit(slotRenderer);
        sRenderer.transform.SetParent(FieldAssistant.main.sceneFolder);
        sRenderer.transform.Reset();
        sRenderer.sorting.order = renderLayer;
        // One renderer covers every slot tagged as moving.
        sRenderer.Rebuild(Slot.all.Values.Where(x => x.isMovingSlot).Select(y => y.position).ToList());

    }

    private void CreateMask(Slot slot, bool isStart)
    {
        // Fetches a pooled item by the prefab's name for a start or end mask.
        Transform trans = Content.GetItem<Transform>(isStart ? chipRenderMaskStart.name : chipRenderMaskEnd.name);
        trans.SetParent(slot.movingSlotRoot);
        trans.Reset();
    }

    public System.Collections.IEnumerator GetSoundNames()
    {
        yield return "moving";
    }
}
