// Replacement for the match-3 framework's LevelRule: the prefab of a way to play (click, swap,
// chain). A session instantiates it; Run builds the field, its goals and reactions, and plays it;
// after each move the reactions of the session run with gravity between until the board is still.
// Complete (leftover-move bonus, statistics, reward, the event modes' score, complete page) and
// Fail (failed-target effects, fail page) end it; a league division level ends on its manager's
// page. Its score bonuses are Feedback.cs's ScoreBonus.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public abstract class LevelRule : MonoBehaviour {
        // The pages shown at the end (serialized on the rule prefab).
        public string completePage = "YouWin";
        public string failPage = "YouLose";
        public float endDelay = 0.5f;
        // Each move left at the end scores this in the bonus and hits a random chip.
        public int bonusMoveScore = 100;
        public float bonusMoveDelay = 0.15f;
        // A pass of the match reactions that keeps asking for more stops here.
        public int maxReactionPasses = 50;
        public List<ScoreBonus> scoreBonus = new List<ScoreBonus>();
        // What the out-of-moves offer gives, and its price in coins.
        public int extraMovesCount = 5;
        public int extraMovesPrice = 100;

        [System.NonSerialized] public SessionInfo session;
        public int matchDate { get; set; }
        public bool requireAddMatchReaction { get; set; }
        public bool targetIsReached;
        public bool isFailedAnimation { get; set; }
        public bool isBuyExtraResource;
        public bool isShowAdsExtraResource;

        PlayingMode mode = PlayingMode.PreLevel;
        readonly HashSet<Reaction> initialized = new HashSet<Reaction>();

        public PlayingMode GetMode() { return mode; }

        protected void SetMode(PlayingMode m) {
            if (mode == m) return;
            mode = m;
            Project.onPlayingModeChanged.Invoke(m);
        }

        public virtual void Initialize(SessionInfo session) {
            this.session = session;
            matchDate = 0;
            targetIsReached = false;
            mode = PlayingMode.PreLevel;
        }

        public void Run() {
            StopAllCoroutines();
            StartCoroutine(Logic());
        }

        IEnumerator Logic() {
            session.isPlaying = true;
            SetMode(PlayingMode.PreLevel);
            // The session sets up on the next frame, once whoever started it has set up
            // (LevelAssistant's test level hands the level to the bot after StartSession); the
            // listeners added till then stay after the session.
            yield return null;
            Project.KeepListeners();
            FieldAssistant.main.CreateField(session);
            session.CreateGoals();
            EmitHelpers();
            InitializeReactions();
            UIAssistant.main.ShowPage("Field");
            // The level starts on the next frame.
            yield return null;
            Project.onMySessionStart.Invoke();
            Project.onLevelStart.Invoke();
            BerryAnalytics.Event("Level Started", session.SessionEventKeys());
            yield return StartCoroutine(Gameplay());
        }

        // The rule's helpers: the Content prefabs of live content (not slot content) that play only
        // with some rules and with this one, under the scene's "RuleHelpers" object (the combo meter).
        protected virtual void EmitHelpers() {
            GameObject root = ObjectTag.GetFirst("RuleHelpers");
            foreach (ILiveContent prefab in Content.GetPrefabList<ILiveContent>(p => p is ILevelRuleExclusive && !(p is ISlotContent))) {
                if (!((ILevelRuleExclusive) prefab).IsCompatibleWith(this)) continue;
                ILiveContent helper = Content.Emit(prefab);
                if (root) helper.transform.SetParent(root.transform, false);
            }
        }

        // The play itself, until Complete or Fail; the rule decides what a move is.
        protected abstract IEnumerator Gameplay();

        // The player's move is over: the match reactions run once more before the next move. Asked
        // while the rule waits for the player, they run then, and the rule waits again.
        public virtual void JustMatchReaction() {
            requireAddMatchReaction = true;
            if (mode == PlayingMode.Wait) StartCoroutine(ReactionsBeforeMove());
        }

        IEnumerator ReactionsBeforeMove() {
            SetMode(PlayingMode.Matching);
            yield return StartCoroutine(Reactions(true));
            WaitForMove();
        }

        // Waiting for the player's move.
        protected void WaitForMove() {
            SetMode(PlayingMode.Wait);
            Project.onStartWaitingNextMove.Invoke();
        }

        // Lets the board settle: chips fall and generators refill until nothing moves, waiting for
        // the effects that hold gravity back and for the hits in flight. The gravity mode begins
        // once nothing holds gravity back.
        public IEnumerator Gravity() {
            while (true) {
                ISlotContent.gravityLockers.RemoveAll(x => x == null || (x is UnityEngine.Object o && !o));
                while (ISlotContent.gravityLockers.Count > 0) {
                    yield return null;
                    ISlotContent.gravityLockers.RemoveAll(x => x == null || (x is UnityEngine.Object o && !o));
                }
                SetMode(PlayingMode.Gravity);
                bool moved = FieldAssistant.main.GravityStep(session);
                // Hits still flying or content still going (seen before the fall, in which it may go)
                // may open slots yet.
                bool pending = ILiveContent.Contains<StrikeEffect>() || Slot.all.Values.Any(s => s && s.Content().Any(c => c.destroying));
                yield return StartCoroutine(FieldAssistant.main.Falling());
                if (moved) continue;
                if (!pending) break;
                yield return StartCoroutine(WaitForEffects());
                yield return StartCoroutine(WaitForDestroying());
            }
        }

        // One of each reaction of the build; those suitable now are prepared for the session, the
        // others when they first become suitable.
        void InitializeReactions() {
            initialized.Clear();
            session.reactions = Reaction.Sort(Reaction.CreateAll());
            foreach (Reaction r in session.reactions) Ready(r);
        }

        bool Ready(Reaction reaction) {
            try {
                if (!reaction.IsSuitable()) return false;
                if (initialized.Add(reaction)) reaction.MyInital();
                return true;
            } catch (Exception e) {
                Debug.LogException(e);
                return false;
            }
        }

        // After a move has been played and the board has settled: the match reactions, again while
        // one asks to repeat, then the move reactions once (not when moveReactionsDone is given); a
        // move reaction that changed the board lets the match reactions run again; after move
        // reactions that said nothing, the board settles.
        protected IEnumerator Reactions(bool moveReactionsDone = false) {
            int passes = 0;
            while (true) {
                bool repeat = false;
                yield return StartCoroutine(RunReactions(ReactionType.Match, r => repeat |= r == ReactionResult.GravityAndRepeate));
                OnReactionPass();
                if (requireAddMatchReaction) {
                    requireAddMatchReaction = false;
                    repeat = true;
                }
                if (repeat && ++passes < maxReactionPasses) continue;
                if (moveReactionsDone) break;
                moveReactionsDone = true;
                bool changed = false;
                yield return StartCoroutine(RunReactions(ReactionType.Move, r => changed |= r != ReactionResult.Complete));
                if (!changed) {
                    // They may have left a hole (a piece that one dropped went at once).
                    yield return StartCoroutine(Gravity());
                    break;
                }
            }
        }

        // A pass of the match reactions is over.
        protected virtual void OnReactionPass() { }

        IEnumerator RunReactions(ReactionType type, Action<ReactionResult> onResult) {
            if (session.reactions == null) yield break;
            foreach (Reaction reaction in session.reactions.Where(r => r.GetReactionType() == type).ToList()) {
                if (!Ready(reaction)) continue;
                ReactionResult? result = null;
                yield return StartCoroutine(React(reaction, r => result = r));
                if (result == null) continue;
                if (result != ReactionResult.Complete) yield return StartCoroutine(Gravity());
                onResult(result.Value);
            }
        }

        // Plays the reaction until it yields its result; what else it yields is waited for.
        IEnumerator React(Reaction reaction, Action<ReactionResult> onResult) {
            IEnumerator routine = reaction.React();
            if (routine == null) yield break;
            while (true) {
                try {
                    if (!routine.MoveNext()) yield break;
                } catch (Exception e) {
                    Debug.LogException(e);
                    yield break;
                }
                if (routine.Current is ReactionResult result) {
                    onResult(result);
                    yield break;
                }
                yield return routine.Current;
            }
        }

        // The moves have run out with the target not reached: the scene's out-of-moves window
        // (NoMoreMove, "NoMoreMoves" panel) offers extraMovesCount moves for extraMovesPrice coins
        // (the "Store" page opens when the player is short, and the offer comes back after it) or
        // for a rewarded ad, each once a session. Gives true when the moves were added; giving up,
        // or nothing left to offer, gives false.
        protected IEnumerator OfferExtraMoves(Action<bool> result) {
            NoMoreMove offer = NoMoreMove.main;
            while (true) {
                bool canAd = !isShowAdsExtraResource && Advertising.main && Advertising.main.CountOfReadyAds(AdType.Rewarded) > 0;
                if (!offer || (isBuyExtraResource && !canAd)) {
                    result(false);
                    yield break;
                }
                // The panel is shown first, so the window that ShowWindow puts under it stays enabled.
                UIAssistant.main.SetPanelVisible("NoMoreMoves");
                offer.ShowWindow();
                while (offer.Wait()) yield return null;
                NoMoreMove.ResultMode answer = offer.GetResult();
                if (answer == NoMoreMove.ResultMode.BuyBtn) {
                    if (CurrentUser.main[ItemID.coin] < extraMovesPrice) {
                        while (CPanel.uiAnimation > 0) yield return null;
                        MyStoreOpen.main.OpenStore(MyStoreOpen.StoreType.Currency);
                        while (CurrentPage() == "Store") yield return null;
                        if (CurrentPage() != "Field") UIAssistant.main.ShowPage("Field");
                        continue;
                    }
                    CurrentUser.main[ItemID.coin] -= extraMovesPrice;
                    CurrentUser.main.Save();
                    ItemCounter.RefreshAll();
                    isBuyExtraResource = true;
                } else if (answer == NoMoreMove.ResultMode.ShowAdBtn) {
                    isShowAdsExtraResource = true;
                } else {
                    result(false);
                    yield break;
                }
                BerryAnalytics.Event("Extra Moves", "Level:" + session.level, "Way:" + answer);
                if (MyGameAssistant.main) yield return StartCoroutine(MyGameAssistant.main.MakeExtraMove(extraMovesCount));
                else session.AddMove(extraMovesCount);
                result(true);
                yield break;
            }
        }

        static string CurrentPage() {
            UIAssistant.Page page = UIAssistant.main ? UIAssistant.main.GetCurrentPage() : null;
            return page != null ? page.name : null;
        }

        // Between moves, once the board is still: the level completes when its goals are reached and
        // fails when the play cannot go on. True when it ended.
        protected IEnumerator EndOfMove(Action<bool> ended) {
            yield return StartCoroutine(WaitForEffects());
            // The counters follow the board: a piece made in the move may be one that a goal clears.
            foreach (ILevelGoal goal in session.GetGoals()) goal.ForceUpdateCounters();
            if (IsTargetReached()) {
                Complete();
                ended(true);
                yield break;
            }
            bool goOn = true;
            yield return StartCoroutine(CheckMoves(r => goOn = r));
            if (!goOn) Fail();
            ended(!goOn);
        }

        // Out of moves (or a goal lost): the offer of extra moves, else the level fails. True when
        // the play goes on.
        IEnumerator CheckMoves(Action<bool> goOn) {
            if (IsFailed()) {
                goOn(false);
                yield break;
            }
            if (session.GetMovesCount() > 0) {
                goOn(true);
                yield break;
            }
            bool more = false;
            yield return StartCoroutine(OfferExtraMoves(r => more = r));
            goOn(more && session.GetMovesCount() > 0);
        }

        // A booster is armed for the player's next tap.
        protected bool IsBoosterArmed() {
            return session.boosterSelected && session.mBooster;
        }

        // The armed booster plays on the tapped slot instead of a move (an owned one is used up);
        // then the board settles and the reactions run. Content that boosters leave alone
        // (IMyBoosterException) refuses it: nothing is taken and the booster stays armed.
        protected IEnumerator UseBooster(Slot target) {
            if (target && target.Content().Any(c => c is IMyBoosterException)) yield break;
            IBooster prefab = session.mBooster;
            bool free = session.freeBooster;
            session.boosterSelected = false;
            session.mBooster = null;
            session.freeBooster = false;
            if (!prefab || !target) yield break;
            SetMode(PlayingMode.Matching);
            if (!free) {
                CurrentUser.main[prefab.itemID] = Mathf.Max(0, CurrentUser.main[prefab.itemID] - 1);
                CurrentUser.main.Save();
                ItemCounter.RefreshAll();
            }
            IBooster booster = Instantiate(prefab, transform);
            booster.name = prefab.name;
            booster.Initialize();
            yield return StartCoroutine(booster.Use(target));
            Destroy(booster.gameObject);
            yield return StartCoroutine(WaitForDestroying());
            yield return StartCoroutine(Gravity());
            yield return StartCoroutine(Reactions());
        }

        // The mix of the table (the swap rule's) for the pair plays where b is, and the two chips leave
        // the board to it; a pair with no mix there plays IMixableChipMix when one of them is IMixable
        // (its chips leave once it has begun, for it reads their slots), else it just explodes. Then
        // the board falls.
        protected IEnumerator Mix(IChip a, IChip b, List<BombMix> mixes) {
            BombMix pair = new BombMix { firstBomb = a, secondBomb = b };
            BombMix found = mixes.FirstOrDefault(m => new BombMix.Comparer().Equals(m, pair));
            if (found != null || a is IMixable || b is IMixable) {
                IChipMix mix = found != null ? Instantiate(found.mix) : new GameObject("IMixableChipMix").AddComponent<IMixableChipMix>();
                mix.transform.position = b.transform.position;
                mix.Prepare(a, b);
                Coroutine mixing = found != null ? null : StartCoroutine(mix.Destroying());
                a.Hide();
                b.Hide();
                yield return mixing ?? StartCoroutine(mix.Destroying());
                Destroy(mix.gameObject);
            } else {
                foreach (Slot slot in new[] { a.slot, b.slot })
                    slot.HitAndScore(new HitContext(slot, HitReason.BombExplosion));
            }
            yield return StartCoroutine(Gravity());
        }

        // Waits while content on the board plays its destruction (at most a few seconds).
        protected IEnumerator WaitForDestroying() {
            float until = Time.time + 5f;
            while (Slot.all.Values.Any(s => s && s.Content().Any(c => c.destroying)) && Time.time < until) yield return null;
        }

        // Deep levels: after a move the goals may ask the view to move (the deepest ask wins); the
        // rows that come into view join the play and those that leave it wait.
        protected IEnumerator DeepStep() {
            if (!session.design.deep) yield break;
            int change = 0;
            foreach (ILevelGoal goal in session.GetGoals()) {
                int c = goal is IDeepLevelGoal deepGoal ? deepGoal.ChangeDeepIndex() : goal.ChangeDeepIndex();
                if (c == 0 || c == CollectionGoal.ChangeIndexInfinity) continue;
                if (change == 0 || c < change) change = c;
            }
            int height = session.design.height;
            int index = Mathf.Clamp(session.deepIndex + change, 0, Mathf.Max(0, height - ILevelGoal.DHeight));
            if (index == session.deepIndex) yield break;
            session.deepIndex = index;
            session.activeArea.down = index;
            session.activeArea.up = Mathf.Min(height, index + ILevelGoal.DHeight) - 1;
            Slot.DeActiveDeepModeSlot();
            FieldAssistant.main.ShowActiveArea(session);
            if (GameCamera.main) yield return new WaitForSeconds(GameCamera.main.moveTime);
            foreach (SetDeepModeMask mask in FindObjectsOfType<SetDeepModeMask>()) mask.SetMask();
            yield return StartCoroutine(Gravity());
        }

        // Deals the free coloured chips out again over their slots until hasMove (at most 20 times).
        protected IEnumerator ShuffleUntil(Func<bool> hasMove) {
            List<Slot> slots = Slot.allActive.Values.Where(s => s.IsChipMatchable && s.chip is IColored).ToList();
            if (slots.Count < 2) yield break;
            SetMode(PlayingMode.Gravity);
            List<IChip> chips = slots.Select(s => s.chip).ToList();
            for (int attempt = 0; attempt < 20; attempt++) {
                chips.Shuffle();
                for (int i = 0; i < slots.Count; i++) {
                    Vector3 position = chips[i].transform.position;
                    slots[i].AttachContent(chips[i]);
                    chips[i].transform.position = position;
                }
                if (hasMove()) break;
            }
            Project.OnMyShuffle.Invoke();
            yield return StartCoroutine(FieldAssistant.main.Falling());
        }

        // Every goal reached; with no goals, the first star's score.
        public virtual bool IsTargetReached() {
            List<ILevelGoal> goals = session.GetGoals().ToList();
            if (goals.Count > 0) return goals.All(g => g.IsComplete());
            return session.GetScore() >= Mathf.Max(1, session.design.firstStarScore);
        }

        // A goal lost, or a dynamite gone off.
        public virtual bool IsFailed() {
            return session.GetGoals().Any(g => g.IsFailed()) || ILiveContent.Contains<Dynamite>(d => d.layer <= 0);
        }

        // Waits for the effects still flying to the goal counters (at most a few seconds).
        protected IEnumerator WaitForEffects() {
            float until = Time.time + 5f;
            while (ILiveContent.Contains<StrikeEffect>() && Time.time < until) yield return null;
        }

        public void Complete() {
            if (mode == PlayingMode.Bonus || mode == PlayingMode.Complete || mode == PlayingMode.Failed) return;
            targetIsReached = true;
            StopAllCoroutines();
            StartCoroutine(CompleteRoutine());
        }

        IEnumerator CompleteRoutine() {
            SetMode(PlayingMode.Bonus);
            yield return StartCoroutine(Bonus());
            yield return StartCoroutine(WaitForEffects());
            SetMode(PlayingMode.Complete);
            SaveResult(true);
            LevelMapAssistant.main.UpdateEpisodeGroupState();
            AchievementsAssistant.main.CheckStarCount();
            AchievementsAssistant.main.CheckClearLevel();
            Project.onLevelComplete.Invoke();
            BerryAnalytics.Event("Level Complete", session.SessionEventKeys());
            yield return new WaitForSeconds(endDelay);
            EndPage(true);
        }

        // The end page: a league division level's is its manager's (FinishGame), any other the rule's.
        void EndPage(bool win) {
            string page = win ? completePage : failPage;
            if (LevelAssistant.curMode == LevelAssistant.MyLevelMode.LeagueDivision) LeagueDivisionManager.main.FinishGame(win);
            else if (!string.IsNullOrEmpty(page)) UIAssistant.main.ShowPage(page);
        }

        // Each move left hits a random chip and scores bonusMoveScore; then the board settles and
        // the scene's complete bonuses play.
        protected virtual IEnumerator Bonus() {
            while (session.GetMovesCount() > 0) {
                session.BurnMoves(1);
                session.AddScorePoint(bonusMoveScore);
                Slot slot = Slot.allActive.Values.Where(s => s.IsChipMatchable).GetRandom();
                if (slot) slot.HitAndScore(new HitContext(slot, HitReason.Reaction));
                yield return new WaitForSeconds(bonusMoveDelay);
            }
            yield return StartCoroutine(Gravity());
            SetMode(PlayingMode.Bonus);
            foreach (CompleteBonus prefab in Content.GetPrefabList<CompleteBonus>()) {
                CompleteBonus bonus = Content.Emit(prefab);
                if (!bonus) continue;
                yield return StartCoroutine(bonus.Logic());
                while (!bonus.IsComplete()) yield return null;
                bonus.Kill();
            }
        }

        // The level's statistics (best score, plays) and, on a win, the stars' coin reward; a daily
        // mission's score is its goal's count.
        void SaveResult(bool win) {
            int score = LevelAssistant.curMode == LevelAssistant.MyLevelMode.DailyMission ? DailyMissionGoal.count : session.GetScore();
            if (win) {
                int oldStars = StarsOf(CurrentUser.main.GetSession(LevelAssistant.curMode).GetScore(session.level));
                int newStars = StarsOf(score);
                SessionAssistant.winSessionCounter++;
                if (MyWinRewardManager.main) MyWinRewardManager.main.SetReward(Mathf.Max(0, newStars - oldStars));
                SaveEventScore();
            }
            CurrentUser.main.UpdateLevelStatistic(LevelAssistant.curMode, session.level, s => {
                s.totalCount++;
                if (win) s.bestScore = Mathf.Max(s.bestScore, score);
            });
            CurrentUser.main.Save();
        }

        // A won level's score in the event modes: the league's and the treasure hunt's level, or the
        // squad's current episode level (its matched team-colour pieces).
        static void SaveEventScore() {
            switch (LevelAssistant.curMode) {
                case LevelAssistant.MyLevelMode.LeagueDivision:
                    LeagueDivisionManager.main.SaveScore();
                    break;
                case LevelAssistant.MyLevelMode.TreasureHunter:
                    TreasureHunterManager.main.SaveScore();
                    break;
                default:
                    if (SquadManager.main.IsItCurrentLevel && SquadManager.main.isActiveSquad) {
                        SquadManager.main.WinGame();
                        SquadManager.main.SaveScore();
                    }
                    break;
            }
        }

        int StarsOf(int score) {
            LevelDesign d = session.design;
            int stars = 0;
            if (score >= d.firstStarScore) stars++;
            if (score >= d.secondStarScore) stars++;
            if (score >= d.thirdStarScore) stars++;
            return score > 0 ? stars : 0;
        }

        public void Fail() {
            if (mode == PlayingMode.Bonus || mode == PlayingMode.Complete || mode == PlayingMode.Failed) return;
            StopAllCoroutines();
            StartCoroutine(FailRoutine());
        }

        // The failed-target effect (a scene prefab, when there is one) carries off a piece of each
        // goal that was not reached.
        IEnumerator FailRoutine() {
            SetMode(PlayingMode.Failed);
            yield return StartCoroutine(WaitForEffects());
            FaildedTargetEffect prefab = Content.GetPrefab<FaildedTargetEffect>();
            if (prefab) {
                List<FaildedTargetEffect> effects = new List<FaildedTargetEffect>();
                foreach (ILevelGoal goal in session.GetGoals().Where(g => !g.IsComplete())) {
                    ISlotContent target = goal.GetFailedTarget();
                    if (!target) continue;
                    FaildedTargetEffect effect = Content.Emit(prefab);
                    effect.SetTarget(target);
                    effect.Play();
                    effects.Add(effect);
                }
                while (effects.Any(e => e && e.isAlive && !e.IsComplete())) yield return null;
                // The end of the Eat clip (its animation event in the scene) takes the eaten copy away.
                foreach (FaildedTargetEffect e in effects)
                    if (e) e.OnEatAnimation();
            }
            while (isFailedAnimation) yield return null;
            SaveResult(false);
            // The modes paid in coins, or that can't fail, take no life.
            if (LevelAssistant.curMode != LevelAssistant.MyLevelMode.TreasureHunter && LevelAssistant.curMode != LevelAssistant.MyLevelMode.DailyMission)
                CurrentUser.main.lifeSystem.BurnLife();
            Project.onLevelFailed.Invoke();
            BerryAnalytics.Event("Level Failed", session.SessionEventKeys());
            yield return new WaitForSeconds(endDelay);
            EndPage(false);
        }
    }
}
