/*
 * While an Animation or CPanel on this object or a parent is playing, marks the Graphic dirty
 * every frame so Unity rebuilds it. The three flags choose vertices, layout and material; idle
 * frames do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Solsalor.GameCore;

[RequireComponent(typeof(Graphic))]
public class UIAnimationIssue : MonoBehaviour {

    Animation anim;
    CPanel panel;
    Graphic graphic;

    public bool vertices = true;
    public bool layout = false;
    public bool material = false;

    void Awake()
    {
        anim = GetComponentInParent<Animation>();
        panel = GetComponentInParent<CPanel>();

        graphic = GetComponent<Graphic>();
    }

    void Update()
    {
        if ((anim && anim.isPlaying) || (panel && panel.isPlaying))
        {
            if (vertices)
                graphic.SetVerticesDirty();
            if (layout)
                graphic.SetLayoutDirty();
            if (material)
                graphic.SetMaterialDirty();
        }
    }
}
