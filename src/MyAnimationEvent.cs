/*
 * Empty MonoBehaviour; adding it attaches no fields or behaviour.
 */
using UnityEngine;

public class MyAnimationEvent : MonoBehaviour
{
}
