/*
 * Scene singleton that holds inspector-assigned art and prefabs and hands them out: block and chip
 * sprites, keyed sprites and prefabs, level-button templates, fonts by language and coin-reward
 * effects. Awake builds the key-to-sprite lookup, the item-id list and the explosion wait. Start
 * then fills both chip-icon dictionaries from lchipIcon, so sprite and chip lookups work only
 * after those have run. A static flag with a coroutine rate-limits explosions, and MakeExtraMove
 * flies bonus moves into the moves counter, adding each move when its effect lands.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Yurowm.GameCore;

public class MyGameAssistant : MonoBehaviourAssistant<MyGameAssistant>
{

    /// <summary>
    /// Static, so it is shared by all instances. GetCanExplode reads it, and ICheckExplode clears
    /// it for explodeInterval seconds.
    /// </summary>
    [ShowInInspector] public static bool CanExplode = true;
    public bool isTestMode;
    public int send_gift_limit_minute = 1;

    #region block
    [SerializeField] private GameObject antiGravityMark;

    //blocker blocks 0 ~ layer
    [SerializeField] private List<MyBlockImageType> lmyobstacleImage;

    public List<MyDestroyableBlockType> destroyableBlockTypeInfo = new List<MyDestroyableBlockType>();
    public List<MyLayerImageInfo> wallTypeInfo = new List<MyLayerImageInfo>();
    public List<MyLayerImageInfo> randomBlockInfo = new List<MyLayerImageInfo>();
    public List<MyLayerImageInfo> nonMovableBlockInfo = new List<MyLayerImageInfo>();

    [SerializeField] private Transform startLevelButtonHelpIndicatorPreb;

    #endregion

    /// <summary>
    /// Seconds that GetCanExplode stays closed after it returns true. It is read only in Awake into
    /// explodeWFS, so a later change has no effect until Awake runs again.
    /// </summary>
    public float explodeInterval = 1f;
    private WaitForSeconds explodeWFS;

    [SerializeField]
    public List<MyDestroyableBlockType> lDirectionalBlock;

    //painter effect
    [ContentSelector] public RocketEffect painterBlockRocketEffect;
    [SerializeField] Transform myCoinRewardMakerPrefab;
    
    Transform _effectPoolTrans;

    //special level button
    [SerializeField] private Transform levelBtn_Locked;
    [SerializeField] private Transform levelBtn_Current;
    [SerializeField] private Transform levelBtn;
    [SerializeField] private Transform levelBtn_WIP;
    [SerializeField] private Transform levelAvata;

    public Sprite defaultAvata;

    //ItemKey
    #region ItemID
    
    [SerializeField] private List<PrefabInfo> lPrefabInfos = new List<PrefabInfo>();
    [SerializeField] private List<LangaugAsset> lLanguageAsset = new List<LangaugAsset>();
    [SerializeField] List<MySpriteInfo> lSpriteInfo = new List<MySpriteInfo>();

    /// <summary>
    /// Filled in Awake from lSpriteInfo and read by GetSprite.
    /// </summary>
    Dictionary<string, Sprite> dSprites = new Dictionary<string, Sprite>();

    /// <summary>
    /// Every ItemID value, cached in Awake for GetItemID.
    /// </summary>
    List<ItemID> lItemID;
    #endregion



    public List<MyChipIcon> lchipIcon = new List<MyChipIcon>();
    /// <summary>
    /// Both dictionaries are rebuilt by SetChipSprite. One is keyed by the chip's ISlotContent
    /// component and the other by its GameObject name, and both map to the same MyChipIcon entry.
    /// </summary>
    [SerializeField] public Dictionary<ISlotContent, MyChipIcon> dChipIcon = new Dictionary<ISlotContent, MyChipIcon>();
    [SerializeField] public Dictionary<string, MyChipIcon> dChip_Icon = new Dictionary<string, MyChipIcon>();

    [ContentSelector] public NodeEffect effect;

    public Transform GetStartLevelButtonHelpIndicatorPreb() => Instantiate(startLevelButtonHelpIndicatorPreb);
    /// <summary>
    /// Closes the explosion gate, waits explodeWFS in scaled game time, then reopens it.
    /// </summary>
    IEnumerator ICheckExplode()
    {
        CanExplode = false;
        yield return explodeWFS;
        CanExplode = true;
    }

    public void CheckExplode()
    {
        StartCoroutine(ICheckExplode());
    }

    /// <summary>
    /// The first call while the gate is open returns true and starts the cooldown, and calls during
    /// the cooldown return false. With explodeInterval 1, calls at 0s, 0.5s and 1.2s return true,
    /// false and true.
    /// </summary>
    public static bool GetCanExplode()
    {
        if (CanExplode)
        {
            MyGameAssistant.main.CheckExplode();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Looks up a blocker sprite by obstacle type, used as an index into lmyobstacleImage, and by
    /// layer 0 to 3. A type not below the list count, or a layer outside 0..3, logs an error and
    /// returns null. Example: type 2, layer 1 returns lmyobstacleImage[2].sprites[1].
    /// </summary>
    public Sprite GetMyBlockSprite(int type, int layer)
    {
        if (lmyobstacleImage.Count <= type)
        {
            Debug.LogError("장애물 타입 범위를 벗아났다");
            return null;
        }

        if (layer > 3 || layer < 0)
        {
            Debug.LogError("장애물별 layer는 0,1,2,3 까지 이다");
            return null;
        }

        return lmyobstacleImage[type].sprites[layer];
    }
    

    /// <summary>
    /// Finds the object tagged EffectPool on first access and caches its transform. If the cached
    /// object is destroyed, Unity's overloaded null check makes the next access search again.
    /// </summary>
    public Transform effectPoolTrans
    {
        get
        {
            if (_effectPoolTrans == null)
                _effectPoolTrans = ObjectTag.GetFirst("EffectPool").transform;
            return _effectPoolTrans;
        }
    }

    /// <summary>
    /// Spawns a new coin reward maker from the prefab and parents it under the effect pool. The
    /// prefab must carry a MyCoinRewardMaker component.
    /// </summary>
    public MyCoinRewardMaker GetCoinRewardMaker()
    {
        MyCoinRewardMaker result = Instantiate(myCoinRewardMakerPrefab).GetComponent<MyCoinRewardMaker>();
        result.transform.SetParent(effectPoolTrans);
        return result;
    }

    /// <summary>
    /// Returns a new clone of the template that matches the button type. The caller owns and places
    /// the clone.
    /// </summary>
    public Transform GetLevelBtn(LevelButtonType buttonType)
    {
        Transform result = null;

        switch (buttonType)
        {
            case LevelButtonType.LevelButtonLocked:
                result = levelBtn_Locked;
                break;
            case LevelButtonType.LevelButtonCurrent:
                result = levelBtn_Current;
                break;
            case LevelButtonType.LevelButton:
                result = levelBtn;
                break;
            case LevelButtonType.LevelButtonWIP:
                result = levelBtn_WIP;
                break;
            case LevelButtonType.LevelAvata:
                result = levelAvata;
                break;
        }

        return Instantiate(result);
    }

    /// <summary>
    /// Caps the frame rate at 60 and turns off OnGUI layout for this script, then builds the
    /// lookups. A duplicate key in lSpriteInfo makes Dictionary.Add throw here.
    /// </summary>
    void Awake()
    {
        Application.targetFrameRate = 60;
        useGUILayout = false;

        for (int i = 0; i < lSpriteInfo.Count; i++)
        {
            dSprites.Add(lSpriteInfo[i].key, lSpriteInfo[i].sprite);
        }

        // OfType turns the untyped Array from Enum.GetValues into typed ItemID values.
        lItemID = Enum.GetValues(typeof(ItemID)).OfType<ItemID>().ToList();
        explodeWFS = new WaitForSeconds(explodeInterval);
    }
    /// <summary>
    /// The chip dictionaries are built in Start, after the Awake of scene objects, so GetChipSprite
    /// calls made from another Awake find them empty.
    /// </summary>
    void Start()
    {
        SetChipSprite();
    }

    /// <summary>
    /// Matches the name against each ItemID's ToString. The loop body runs at most once, so this is
    /// a single Find. An empty lItemID returns FirstGiftFromFakeUser, and a name with no match
    /// returns the enum's default value from List.Find.
    /// </summary>
    public ItemID GetItemID(string itemName)
    {
        ItemID item = ItemID.FirstGiftFromFakeUser;
        for (int i = 0; i < lItemID.Count; i++)
        {
            item = lItemID.Find(x => x.ToString() == itemName);
            break;
        }

        return item;
    }

    /// <summary>
    /// A missing key returns null instead of throwing.
    /// </summary>
    public Sprite GetSprite(string key)
    {
        if (!dSprites.ContainsKey(key))
            return null;
       
        return dSprites[key];
    }

    public Transform GetPrefab(string key)
    {
        // A missing key gives null.
        PrefabInfo info = lPrefabInfos.FirstOrDefault(x => x.key == key);

        if (info != null)
            return info.prefab;
        return null;
    }

    /// <summary>
    /// Returns the prefab of the first entry whose ptype matches, or null.
    /// </summary>
    public Transform GetPrefab(MyPrefabType ptype)
    {
        PrefabInfo info = lPrefabInfos.FirstOrDefault(x => x.ptype == ptype);

        if (info != null)
            return info.prefab;
        return null;
    }

    /// <summary>
    /// Clones the keyed prefab. A missing key returns null and instantiates nothing.
    /// </summary>
    public Transform GetItemInstance(string key)
    {
        Transform item = GetPrefab(key);

        if (!item)
            return null;

        return Instantiate(item);
    }


    public void SetAntigravitymark(bool isActive)
    {

    }

    /// <summary>
    /// Picks the current language's TMP font and falls back to the English entry's font when that
    /// slot is empty. First throws if lLanguageAsset has no entry for the current language or, on
    /// fallback, no entry for English.
    /// </summary>
    public TMP_FontAsset GetTMPFontAsset()
    {
        TMP_FontAsset fontAsset = lLanguageAsset.First(x => x.lang == LocalizationAssistant.main.current_language).fontAsset;

        if (fontAsset)
            return fontAsset;

        return lLanguageAsset.First(x => x.lang == SystemLanguage.English).fontAsset;
    }

    /// <summary>
    /// Same lookup as GetTMPFontAsset, but for the legacy Font.
    /// </summary>
    public Font GetFontAsset()
    {
        Font font = lLanguageAsset.First(x => x.lang == LocalizationAssistant.main.current_language).font;

        if (font)
            return font;

        return lLanguageAsset.First(x => x.lang == SystemLanguage.English).font;
    }

    /// <summary>
    /// For each lchipIcon entry, scans the target's children, inactive ones included, for the first
    /// SetSpriteColor with target 0 and a sprite-changing action. It copies that sprite list into
    /// the entry and registers the entry in both dictionaries. Entries with no such component are
    /// registered with their existing sprites. Two entries that share a content component or a
    /// GameObject name make Add throw.
    /// </summary>
    [Button]
    public void SetChipSprite()
    {

        #region 단일 칩
        // Clearing first lets this run again from the inspector button without duplicate-key
        // errors.
        dChipIcon.Clear();
        dChip_Icon.Clear();
        for (int i = 0; i < lchipIcon.Count; i++)
        {
            ISlotContent content = lchipIcon[i].target.GetComponent<ISlotContent>();
            bool hasInfo = false;
            foreach (var item in content.GetComponentsInChildren<SetSpriteColor>(true))
            {
                if(item.target == 0)
                {
                    if (item.action == SetSpriteColor.Action.ChangeSprite ||
                        item.action == SetSpriteColor.Action.ColoredBody ||
                        item.action == SetSpriteColor.Action.NonColoredBody)
                    {
                        lchipIcon[i].lSpriteInfo = item.sprites;
                        dChipIcon.Add(content, lchipIcon[i]);
                        dChip_Icon.Add(content.gameObject.name, lchipIcon[i]);
                        hasInfo = true;
                        // Stops at the first matching component so each entry is added only once.
                        break;
                    }
                }

            }

            if (!hasInfo)
            {
                dChipIcon.Add(content, lchipIcon[i]);
                dChip_Icon.Add(content.gameObject.name, lchipIcon[i]);
            }
        }
        #endregion

    }

    [Button]
    public void ReadChipSprite()
    {
        foreach (var item in dChipIcon)
        {
            Debug.Log("key " + item.Key.GetType().ToString() + (item.Key is IColored ? String.Join(";", item.Value.lSpriteInfo.Select(x=> x.color.ToString() +" "+ x.sprite.name+" ").ToArray()) : "  non colored   "));
        }
    }

    /// <summary>
    /// With a physical color, returns the sprite listed for that color, or null if there is none.
    /// With any other color, returns the first listed sprite. Content that is not registered logs
    /// an error and returns null, and an entry with no sprites also returns null.
    /// </summary>
    public Sprite GetChipSprite(ISlotContent content, ItemColor color = ItemColor.Unknown)
    {
        if (!dChipIcon.ContainsKey(content))
        {
            Debug.LogError((content.GetType()).ToString() + " 없는 칩 타입이다 추가하자  ");
            return null;
        }

        if (dChipIcon[content].lSpriteInfo.Count > 0)
        {
          

            if (color.IsPhysicalColor())
            {
                SetSpriteColor.SpriteInfo info = dChipIcon[content].lSpriteInfo.Where(x => x.color == color).FirstOrDefault();

                if (info == null)
                    return null;

                return info.sprite;
            }
            else
            {
                return dChipIcon[content].lSpriteInfo.FirstOrDefault().sprite;
            }
        }

        return null;
    }

    /// <summary>
    /// Same resolution as the ISlotContent overload, keyed by the chip's GameObject name.
    /// </summary>
    public Sprite GetChipSprite(string chipName, ItemColor color = ItemColor.Unknown)
    {
        if (!dChip_Icon.ContainsKey(chipName))
        {
            Debug.LogError((chipName) + " 없는 칩 타입이다 추가하자  ");
            return null;
        }

        if (dChip_Icon[chipName].lSpriteInfo.Count > 0)
        {


            if (color.IsPhysicalColor())
            {
                SetSpriteColor.SpriteInfo info = dChip_Icon[chipName].lSpriteInfo.Where(x => x.color == color).FirstOrDefault();

                if (info == null)
                    return null;

                return info.sprite;
            }
            else
            {
                return dChip_Icon[chipName].lSpriteInfo.FirstOrDefault().sprite;
            }
        }

        return null;
    }

    [Button]
    public void CheckChipSprite()
    {

    }

    /// <summary>
    /// Random.Range excludes the int maximum, so the roll is 0 to 35. Roll 3 has no case and keeps
    /// the InOutSine default, so InOutSine comes up 2 times in 36 and every other ease 1 time in
    /// 36.
    /// </summary>
    public static DG.Tweening.Ease GetRandomEase()
    {
        Ease ease = Ease.InOutSine;

        switch (UnityEngine.Random.Range(0, 36))
        {
            case 0: ease = Ease.Linear; break;
            case 1: ease = Ease.InSine; break;
            case 2: ease = Ease.OutSine; break;
            case 4: ease = Ease.InOutSine; break;
            case 5: ease = Ease.InQuad; break;
            case 6: ease = Ease.OutQuad; break;
            case 7: ease = Ease.InOutQuad; break;
            case 8: ease = Ease.InCubic; break;
            case 9: ease = Ease.OutCubic; break;
            case 10: ease = Ease.InOutCubic; break;
            case 11: ease = Ease.InQuart; break;
            case 12: ease = Ease.OutQuart; break;
            case 13: ease = Ease.InOutQuart; break;
            case 14: ease = Ease.InQuint; break;
            case 15: ease = Ease.OutQuint; break;
            case 16: ease = Ease.InOutQuint; break;
            case 17: ease = Ease.InExpo; break;
            case 18: ease = Ease.OutExpo; break;
            case 19: ease = Ease.InOutExpo; break;
            case 20: ease = Ease.InCirc; break;
            case 21: ease = Ease.OutCirc; break;
            case 22: ease = Ease.InOutCirc; break;
            case 23: ease = Ease.InElastic; break;
            case 24: ease = Ease.OutElastic; break;
            case 25: ease = Ease.InOutElastic; break;
            case 26: ease = Ease.InBack; break;
            case 27: ease = Ease.OutBack; break;
            case 28: ease = Ease.InOutBack; break;
            case 29: ease = Ease.InBounce; break;
            case 30: ease = Ease.OutBounce; break;
            case 31: ease = Ease.InOutBounce; break;
            case 32: ease = Ease.Flash; break;
            case 33: ease = Ease.InFlash; break;
            case 34: ease = Ease.OutFlash; break;
            case 35: ease = Ease.InOutFlash; break;
        }

        return ease;
    }

    /// <summary>
    /// Coroutine that grants count extra moves. After a 0.2s pause it sends one effect every 0.2s
    /// from the BottomDeep object to the moves counter and adds a move as each effect lands. It
    /// then waits frame by frame until all have landed. Without the effect or either tagged object,
    /// the move is added at once. Example: count 3 emits at 0.2s, 0.4s and 0.6s and ends once
    /// remaining reaches 0.
    /// </summary>
    public IEnumerator MakeExtraMove(int count)
    {
        // 부가 무브 
        GameObject emitter = ObjectTag.GetFirst("BottomDeep");
        GameObject target = ObjectTag.GetFirst("MovesCounter");

        WaitForSeconds wfs = new WaitForSeconds(0.2f);
        yield return wfs;

        // The loop uses up count, so remaining tracks the moves not yet added. The onReach
        // closures share it.
        int remaining = count;

        while (count > 0)
        {
            --count;

            if (effect && emitter && target)
            {
                NodeEffect effectClone = Content.Emit(effect);
                // The clone is parented to the field's scene folder and placed at the emitter
                // before it flies to the counter.
                effectClone.transform.SetParent(FieldAssistant.main.sceneFolder);
                effectClone.transform.Reset();
                effectClone.transform.position = emitter.transform.position;
                effectClone.SetTarget(target.transform);

                effectClone.onReach = () =>
                {
                    SessionInfo.current.AddMove();
                    --remaining;
                };
                effectClone.Play();
            }
            else
            {
                SessionInfo.current.AddMove(); --remaining;
            }

            yield return wfs;
        }
        // Holds the caller until every in-flight effect has added its move.
        while (remaining > 0)
            yield return null;
    }




}
