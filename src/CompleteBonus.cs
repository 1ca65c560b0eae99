/*
 * Abstract live content exposing a Logic coroutine and a completion check.
 */
using System.Collections;
using Solsalor.GameCore;

public abstract class CompleteBonus : ILiveContent {
    internal abstract IEnumerator Logic();

    internal abstract bool IsComplete();
}
