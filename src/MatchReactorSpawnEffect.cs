/*
 * An empty subclass of CollectionEffect that adds no members of its own.
 */
using UnityEngine;
using Yurowm.GameCore;

public class MatchReactorSpawnEffect : CollectionEffect
{
}
