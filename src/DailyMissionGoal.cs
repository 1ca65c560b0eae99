// Game's own DailyMissionGoal (missing from the scripts): the goal of a daily-mission level. It
// counts the mission pieces collected in the session (<goal name="DailyMissionGoal" [target="..."]/>,
// any chip when no target is named); the count is the mission's result, so the goal is reached
// once the level's moves run out. Mission marks fly to its counter.
using System.Collections.Generic;
using UnityEngine;
using Yurowm.GameCore;

public class DailyMissionGoal : ILevelGoal {
    public static bool isActiveGoal;
    public static DailyMissionGoal main;
    public static int count;

    static DailyMissionGoal() {
        EngineLoop.onReset += () => {
            isActiveGoal = false;
            main = null;
            count = 0;
        };
    }

    public TargetCounter counter;
    string target;
    TargetCounter _counter;

    public override void Setup(SessionInfo session, LevelGoalInfo info) {
        base.Setup(session, info);
        target = info.HasParameter("target") ? info["target"].Text : null;
        main = this;
        isActiveGoal = true;
        count = 0;
        Project.onSlotContentPrepareToDestroy.AddListener(OnSlotContentPrepareToDestroy);
    }

    public override void OnKill() {
        Project.onSlotContentPrepareToDestroy.RemoveListener(OnSlotContentPrepareToDestroy);
        if (main == this) {
            main = null;
            isActiveGoal = false;
        }
        if (_counter) Destroy(_counter.gameObject);
        base.OnKill();
    }

    void OnSlotContentPrepareToDestroy(ISlotContent content) {
        ILiveContent kind = content.original ? content.original : content;
        if (target == null ? !(content is IChip) : kind.name != target) return;
        count++;
        ForceUpdateCounters();
    }

    // Where the mission marks of the board fly to.
    public Transform GetMissionMark() {
        if (_counter) return _counter.nodeTarget ? _counter.nodeTarget : _counter.transform;
        return transform;
    }

    public override bool IsComplete() {
        return session.GetMovesCount() <= 0;
    }

    public override List<TargetCounter> GetCurrentCounters(SessionInfo session) {
        if (_counter) Destroy(_counter.gameObject);
        _counter = counter ? Instantiate(counter) : null;
        return _counter ? new List<TargetCounter> { _counter } : new List<TargetCounter>();
    }

    protected override void UpdateCounter(TargetCounter counter) {
        counter.ShowValue(count.ToString());
    }
}
