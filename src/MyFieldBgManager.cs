/*
 * Builds the field background behind play. On enable it spawns the location for the selected
 * level, or the user's level, under a root on the "Map" layer, and draws it with its own
 * orthographic camera sized from the map size and the screen. For a deep-mode level the location's
 * particles are hidden. When the field show routine ends, a mask goes under the game camera and a
 * scaled copy of the location fades in over 1.5 seconds. When the fade ends, the map camera and
 * the original location switch off and a mask background with the location's sprite takes their
 * place. The end of the game camera's hide routine turns the location and the map camera back on.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Anima2D;
using Yurowm.GameCore;
using MyUtils;

public class MyFieldBgManager : MonoBehaviour
{
    /// <summary>
    /// Dictionary.Add throws on a duplicate order, so OnDisable clears this table before the next
    /// enable builds a location.
    /// </summary>
    Dictionary<int, MyFieldBGItem> locationsList = new Dictionary<int, MyFieldBGItem>();
    public List<SpriteRenderer> lSpriteRenderers = new List<SpriteRenderer>();
    public List<SpriteMeshInstance> lSpriteMeshInstance = new List<SpriteMeshInstance>();
    public List<ParticleSystem> lParticles = new List<ParticleSystem>();

    Transform content;
    Camera mapCamera;
    float camSizeMin;
    float camSizeMax;
    Transform spanwedLocation;
    MyFieldBGItem location;
    GameObject copyedBg;
    [ContentSelector]public DeepModeMasBg _maskBg;
    DeepModeMasBg spawnedMaskBg;
    public SetDeepModeMask sMask;
    GameObject spawnedMask;
    Tweener deepFade;

    void Awake()
    {
        // The root and the camera are made once here; Awake runs before OnEnable, which uses both.
        if (content == null)
        {
            content = new GameObject("Map_" + name).transform;
            content.gameObject.layer = LayerMask.NameToLayer("Map");
        }

        if (mapCamera == null)
        {
            mapCamera = new GameObject("MapCamera_" + name).AddComponent<Camera>();
            mapCamera.orthographic = true;
            mapCamera.clearFlags = CameraClearFlags.Depth;
            mapCamera.backgroundColor = Color.black;
            mapCamera.cullingMask = 1 << LayerMask.NameToLayer("Map");
            mapCamera.transform.position = new Vector3(0f, 0f, -10f);
            // A near plane at -200 and a far plane at 200 take in objects on either side of the
            // camera at z = -10.
            mapCamera.nearClipPlane = -200f;
            mapCamera.farClipPlane = 200f;
            mapCamera.useOcclusionCulling = false;
            mapCamera.allowHDR = false;
            mapCamera.allowMSAA = false;
        }

        UIAssistant.onScreenResize += UpdateMapParameters;
        UpdateMapParameters();
    }
    void Start()
    {
        GameCamera.main.OnHideFieldRoutine += OnGameCameraHide;
    }

    void OnGameCameraHide(bool isStart)
    {
        // The hide routine reports its start with true. Only its end turns back on the location
        // and the camera that the deep-mode fade switched off.
        if (isStart) return;
        if(spanwedLocation&&!spanwedLocation.gameObject.activeSelf)spanwedLocation.gameObject.SetActive(true);
        if(mapCamera&&!mapCamera.enabled)mapCamera.enabled=true;
    }


    void OnEnable()
    {
        content.gameObject.SetActive(true);

        UpdateMapParameters();

        mapCamera.gameObject.SetActive(true);

        // A location is built only when the root is empty. After the store case in OnDisable skips
        // the teardown, the existing location is kept.
        if (content.childCount == 0)
        {
            int level = 1;

            if (LevelDesign.selected != null)
                level = LevelDesign.selected.number;
            else
                level = CurrentUser.main.level;

            CreateLevel(level);
        }
    }

    void UpdateMapParameters()
    {
        // For example, mapSize 1080 on a 1080×1920 portrait screen gives 0.5 × 1080 × 1920 / (1080
        // × 100) = 9.6. camSizeMin is then capped at 3.5.
        camSizeMax = 0.5f * (MonoBehaviourAssistant<LevelMapAssistant>.main.mapSize * Screen.height) / (Screen.width * 100f);
        camSizeMin = Mathf.Min(3.5f, camSizeMax);
        mapCamera.orthographicSize = camSizeMax;
    }

    void CreateLevel(int target_level)
    {
        // This is cleared first so that the list holds only this location's particle systems.
        lParticles.Clear();

        location = MonoBehaviourAssistant<LevelMapAssistant>.main.CreateNewFieldBGByLevelNumber(target_level);
        locationsList.Add(location.order, location);

        spanwedLocation = location.transform;

        if(LevelDesign.selected != null && LevelDesign.selected.deep)
        {
            MyUtils.MyUtils.FindComponentInChildAllRecursively<ParticleSystem>(spanwedLocation, ref lParticles);
            for(int i = 0; i < lParticles.Count; i ++)
            {
                lParticles[i].gameObject.SetActive(false);
            }

            // OnMySessionStart unsubscribes itself, so each build leads to one deep-mode setup.
            GameCamera.main.OnShowFieldRoutine += OnMySessionStart;
        }

        mapCamera.enabled = true;
        spanwedLocation.SetParent(content);
        spanwedLocation.Reset();
    }

    void OnMySessionStart(bool isStart)
    {
        // Only the end of the show routine (false) goes on.
        if (isStart) return;
        GameCamera.main.OnShowFieldRoutine -= OnMySessionStart;

        if(spawnedMask) Destroy(spawnedMask);
       
        spawnedMask=Instantiate(sMask.gameObject);
        spawnedMask.transform.SetParent(GameCamera.mTrans);
        spawnedMask.transform.Reset();
        spawnedMask.GetComponent<SetDeepModeMask>().SetMask();

        Transform tempTrans;

        lSpriteRenderers.Clear();
        lSpriteMeshInstance.Clear();
        if (copyedBg) Destroy(copyedBg);

        // A copy, not the original, is faded in under the game camera. The original stays under
        // the map camera until the fade ends.
        copyedBg = Instantiate(spanwedLocation.gameObject);
        tempTrans = copyedBg.transform;

        MyUtils.MyUtils.FindComponentInChildAllRecursively<SpriteRenderer>(tempTrans, ref lSpriteRenderers);
        MyUtils.MyUtils.FindComponentInChildAllRecursively<SpriteMeshInstance>(tempTrans, ref lSpriteMeshInstance);

        
        Color newColor = Color.white;
        newColor.a = 0f;
        float _deepTime = 1.5f;

        for(int i = 0; i < lSpriteRenderers.Count; i ++)
        {
            // Each copied sprite leaves the Map layer, shows only outside the mask, and fades from
            // alpha 0 to opaque white over 1.5 seconds.
            lSpriteRenderers[i].gameObject.layer = LayerMask.NameToLayer("Default");
            lSpriteRenderers[i].maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
            lSpriteRenderers[i].color = newColor;
            lSpriteRenderers[i].DOColor(Color.white, _deepTime);
        }
        for(int i = 0; i < lSpriteMeshInstance.Count; i ++)
        {
            lSpriteMeshInstance[i].gameObject.SetActive(false);
        }
        
        // This tween carries no value; it only times the switch at its end. It is kept in deepFade
        // so that OnDisable can kill it.
        deepFade = DOVirtual.Float(0f, 0.5f, _deepTime, (float v)=>
        {
            
        }).OnComplete(()=>
        {
            mapCamera.enabled = false;
            spanwedLocation.gameObject.SetActive(false);
            if (spawnedMaskBg)spawnedMaskBg.Kill();
            spawnedMaskBg=Content.Emit(_maskBg);
            spawnedMaskBg.transform.SetParent(GameCamera.mTrans);
            spawnedMaskBg.transform.Reset();
            spawnedMaskBg.gameObject.SetActive(true);


            spawnedMaskBg.SetSprite(location.bgSprite);
            Slot.DeActiveDeepModeSlot();
        });
        
        tempTrans.SetParent(GameCamera.main.transform);
        tempTrans.Reset();
        // The scale is the ratio of the two camera sizes. For example, a game camera size of 4.8
        // against a map size of 9.6 gives 0.5.
        tempTrans.localScale = Vector3.one * (GameCamera.camera.orthographicSize / mapCamera.orthographicSize);
    }

    void OnDisable()
    {
        // With a mask up and the store page current, everything is kept as it is.
        if (spawnedMask&&MonoBehaviourAssistant<UIAssistant>.main.GetCurrentPage().name=="Store")return;

        if (copyedBg) Destroy(copyedBg);
        copyedBg = null;
        // The fade's end would switch the background destroyed below; the next enable builds it again.
        deepFade.Kill();
        // The loop works on a copy of the values. DestroyImmediate removes the objects at once, so
        // the root is empty when OnEnable checks childCount.
        foreach (MyFieldBGItem item in new List<MyFieldBGItem>(locationsList.Values)) {
            if (item) DestroyImmediate(item.gameObject); }
        locationsList.Clear();

        if (content) content.gameObject.SetActive(false);
        if (mapCamera) mapCamera.gameObject.SetActive(false);
        
        if (spawnedMaskBg)spawnedMaskBg.Kill();
        if(spawnedMask)Destroy(spawnedMask);
        spawnedMask=null;
    }
    
}
