/*
 * Adds the IMyDonPercingBlock interface to UndeadBlocker, with no members of its own.
 */
using UnityEngine;
using Yurowm.GameCore;

public class UndeadNonPercingBlock : UndeadBlocker, IMyDonPercingBlock
{
}
