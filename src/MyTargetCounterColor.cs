/*
 * Extends a colored target counter with an animated body. Setting color instantiates the body
 * prefab for that color under this transform and keeps its MyRandomAniBase. Complete plays the
 * body's Destroy state, and NotComplete and ShowValue play Hit, each before the base behavior.
 * Without a body these methods only call the base.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Yurowm.GameCore;

[RequireComponent(typeof(ContentAnimator))]
public class MyTargetCounterColor : TargetCounterColor
{
    [SerializeField] SetSpriteColor counterBodyInfo;
    [SerializeField] MyRandomAniBase bodyAni;

    public override void Complete()
    {
       if(bodyAni)
       { 
            bodyAni.SetState(MyRandomAniBase.StateType.Destroy);
       }
       base.Complete();
    }

    public override void NotComplete()
    {
       if(bodyAni)
       { 
           bodyAni.SetState(MyRandomAniBase.StateType.Hit);
       }
       base.NotComplete();
    }

    public override void ShowValue(string value)
    {
       if(bodyAni)
       { 
            bodyAni.SetState(MyRandomAniBase.StateType.Hit);
       }
       base.ShowValue(value);

    }

    public override ItemColor color
    {
        get { return _color; }
        set 
        {
            _color = value;
            // Each assignment instantiates a body from the prefab for the new color, and bodyAni
            // points at the newest one.
            var body = Instantiate(counterBodyInfo.GetColorBodyPrefab(_color));
            bodyAni = body.GetComponent<MyRandomAniBase>();
            body.transform.SetParent(transform);
            body.transform.Reset();
        }
    }
}
