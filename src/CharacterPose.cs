/*
 * Holds a bubble connector transform, assigned in the inspector, for a character pose.
 */
using UnityEngine;

public class CharacterPose : MonoBehaviour
{
    public Transform bubbleConnector;
}
