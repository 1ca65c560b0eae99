/*
 * Keeps one prototype of each AIPlayer inheritor type that Utils.FindInheritorTypes reports.
 * Create returns a new instance of the first prototype whose IsSuitableFor accepts the session, or
 * null when none does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Yurowm.GameCore;

public abstract class AIPlayer {

    static List<AIPlayer> players;

    static AIPlayer() {
        players = Utils.FindInheritorTypes<AIPlayer>().Select(t => (AIPlayer)Activator.CreateInstance(t)).ToList();
    }

    public static AIPlayer Create(SessionInfo session) {
        AIPlayer prototype = players.FirstOrDefault(player => player.IsSuitableFor(session));
        if (prototype == null) return null;
        // A fresh instance per call keeps the shared prototype's state out of each session's
        // player.
        return (AIPlayer)Activator.CreateInstance(prototype.GetType());
    }

    public abstract bool IsSuitableFor(SessionInfo session);

    public abstract IEnumerator Work(SessionInfo session);
}
