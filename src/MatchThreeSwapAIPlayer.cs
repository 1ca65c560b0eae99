/*
 * Plays swap-rule sessions: it asks once how to choose moves, then loops, waiting for Wait mode,
 * picking a found move with that selector, starting its swap and pausing a second.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Solsalor.GameCore;

public class MatchThreeSwapAIPlayer : AIPlayer {
    public override bool IsSuitableFor(SessionInfo session) {
        return session.rule is MatchThreeSwapRule;
    }

    public override IEnumerator Work(SessionInfo session) {
        MatchThreeSwapRule rule = session.rule as MatchThreeSwapRule;

        Question.main.Ask("AI", "How to select the move?", "Best of avaliale", "Randomly");
        // Yields each frame while the question is pending, so GetResult is read only after an
        // answer.
        while (Question.main.Wait())
            yield return null;
        System.Func<System.Collections.Generic.List<MatchThreeSwapRule.Move>, MatchThreeSwapRule.Move> selector = null;
        switch (Question.main.GetResult()) {
            case 0:
                selector = moves => {
                    var goals = SessionInfo.current.GetGoals();
                    foreach (var goal in goals) {
                        if (goal.IsComplete())
                            continue;

                        // Each move's potential gains the sum of the goal's assessment over its
                        // content slots, added once per incomplete goal.
                        foreach (var move in moves)
                            move.solution.potential += move.solution.contents
                                .Sum(c => goal.GetAssess(c.slot));
                    }

                    return moves.GetMax(m => m.solution.potential);
                };
                break;
            case 1:
                selector = moves => moves.GetRandom();
                break;
        }

        // Any answer other than 0 or 1 leaves no selector and ends the routine.
        if (selector == null)
            yield break;

        while (true) {
            while (rule.GetMode() != PlayingMode.Wait)
                yield return null;

            var move = selector.Invoke(rule.FindMoves());

            rule.StartCoroutine(rule.SwapByPlayerRoutine(Slot.allActive[move.from], Slot.allActive[move.to]));
            yield return new WaitForSeconds(1);
        }
    }
}
