/*
 * When the component is enabled, it waits 0.05 seconds through Invoke. It then shows the checker
 * only if the current session's design includes an AntiGravitation extension, and leaves the
 * checker unchanged when there is no session.
 */
#pragma warning disable 0649

using UnityEngine;
using System.Linq;
using Solsalor.GameCore;

public class AntiGravitationChecker : MonoBehaviour {

    [SerializeField]
    private GameObject checker;

    void OnEnable()
    {        
        Invoke("DelayCall", 0.05f);
    }

    void DelayCall()
    {        
        if (SessionInfo.current == null) return;  

        checker.SetActive(SessionInfo.current.design.extensions.Any(x => x.prefab is AntiGravitation));
    }
}
