/*
 * Captures one rendered frame into a mask and then shuts itself down. Awake turns the camera off,
 * points it at a new screen-sized RenderTexture and gives that texture to the mask mesh. SetMask
 * sizes the mask to the visible area, turns the object on and runs IProcess. IProcess applies the
 * mask after a frame has rendered, calls the callback and deactivates everything.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using ToJ;
using UnityEngine;
using Yurowm.GameCore;

[RequireComponent(typeof(Camera))]
public class MyMaskCamControl : ILiveContent
{
    [SerializeField] private Camera cam;
    GameObject mGo;
    [SerializeField] Mask mask;
    [SerializeField] SpriteRenderer maskSourceRender;

    private static bool IsInitalize;
    public RenderTexture myTexture;

    public Material maskMaterial
    {
        get { return maskSourceRender.material; }
        set { maskSourceRender.material = value; }
    }

    void Awake()
    {
        cam = GetComponent<Camera>();
        cam.enabled = false;
        mGo = gameObject;

        myTexture = new RenderTexture(Screen.width, Screen.height, 24);
        cam.targetTexture = myTexture;
        mask.GetComponent<MeshRenderer>().material.mainTexture = myTexture;
    }

    public override void OnKill()
    {
        base.OnKill();
    }

    // A pooled copy keeps its texture; it goes with the object.
    void OnDestroy()
    {
        Destroy(myTexture);
    }

    void SetScale()
    {
        cam.enabled = true;

        // Matching the main camera's size keeps the world area, and so the mask scale, equal to
        // what is on screen; for example, size 5 on a 16:9 screen gives a mask of 10 by about 17.8
        // units.
        cam.orthographicSize = GameCamera.camera.orthographicSize;

        Vector3 leftTop = new Vector3(0, Screen.height);
        Vector3 rightTop = new Vector3(Screen.width, Screen.height);
        Vector3 leftBottom = new Vector3(0, 0);
        Vector3 rightBottom = new Vector3(Screen.width, 0);

        Vector3 worldLeftTop = cam.ScreenToWorldPoint(leftTop);
        Vector3 worldRightTop = cam.ScreenToWorldPoint(rightTop);
        Vector3 worldLeftBottom = cam.ScreenToWorldPoint(leftBottom);
        Vector3 worldRightBottom = cam.ScreenToWorldPoint(rightBottom);

        // Only x from worldRightTop is used, so its y value has no effect.
        mask.transform.localScale = new Vector3(Mathf.Abs(worldRightTop.x - worldLeftTop.x),
           Mathf.Abs(worldLeftTop.y - worldLeftBottom.y), 1);
    }

    public void SetMask(float delayDeactive, Action onMasked = null)
    {
        SetScale();
        // The object must be active before StartCoroutine, because Unity will not start a
        // coroutine on an inactive object.
        mGo.SetActive(true);
        StartCoroutine(IProcess(delayDeactive, onMasked));
    }

    IEnumerator IProcess(float delayDeactive, Action onMasked)
    {
        mask.gameObject.SetActive(true);
        // Waiting for the end of the frame lets the camera render into myTexture before the mask
        // is applied.
        yield return new WaitForEndOfFrame();
        mask.ApplyMaskToChildren();
        onMasked?.Invoke();
        yield return new WaitForEndOfFrame();
        mask.gameObject.SetActive(false);
        cam.enabled = false;
        // A zero or negative delay deactivates at once.
        if (delayDeactive > 0)
        {
            yield return new WaitForSeconds(delayDeactive);
        }
        mGo.SetActive(false);
    }

    public void SetActivate(bool active)
    {
        cam.enabled = active;
        mGo.SetActive(active);
    }
}
