// Replacement for the match-3 framework's Reaction, ReactionType and ReactionResult: a field reaction
// that the rule runs after the player's move (Move) or after every match (Match), in priority order
// (lowest first). React yields what the board needs next: Gravity (let it settle), GravityAndRepeate
// (settle and run the match reactions once more), Complete (nothing more to do); yielding none of
// them means the reaction did nothing. Every other value it yields is waited for as in a coroutine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public enum ReactionType {
        Match,
        Move
    }

    public enum ReactionResult {
        Gravity,
        GravityAndRepeate,
        Complete
    }

    public abstract class Reaction {
        public virtual void MyInital() { }

        // The place of the reaction in ReactionOrderList, by its name (IceReaction is Ice,
        // MyMatchReactorReaction is MatchReactor); 0 when it is not listed.
        public virtual int GetPriority() {
            string name = GetType().Name;
            if (name.StartsWith("My")) name = name.Substring(2);
            if (name.EndsWith("Reaction")) name = name.Substring(0, name.Length - "Reaction".Length);
            foreach (string key in new[] { name, name.Replace("Block", "") })
                if (Enum.TryParse(key, out ReactionOrderList order)) return (int) order;
            return 0;
        }

        public abstract ReactionType GetReactionType();

        public virtual bool IsSuitable() {
            return true;
        }

        public abstract IEnumerator React();

        // One of each concrete reaction of the build, for a new session.
        public static List<Reaction> CreateAll() {
            return Utils.FindInheritorTypes<Reaction>()
                .Where(t => !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (Reaction) Activator.CreateInstance(t))
                .ToList();
        }

        // Lowest priority first; equal priorities keep the order of their names.
        public static List<Reaction> Sort(IEnumerable<Reaction> reactions) {
            return reactions.OrderBy(r => r.GetPriority()).ThenBy(r => r.GetType().Name, StringComparer.Ordinal).ToList();
        }
    }
}
