/*
 * Empty base class grouping slot content that acts as a modifier.
 */
using UnityEngine;

public abstract class ISlotModifier : ISlotContent {
}
