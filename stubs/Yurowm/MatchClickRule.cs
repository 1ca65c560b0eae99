// Replacement for the match-3 framework's MatchClickRule: the click (tap) mode. The player taps a
// chip; its group (the chips of the same colour joined to it through straight neighbours) is hit
// when it has two or more, which spends a move; a tapped bomb is hit alone, for a move too (with a
// bomb beside it, the two mix as a swapped pair does in the swap mode); the board falls and refills
// and the reactions run.
// The level is complete when its goals are reached (no goals: the first star's score) and failed
// when the moves run out first. When no group is left, the chips are shuffled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class MatchClickRule : LevelRule {
        // The chips of the player's last tap, for the match reactions (the match reactor counts them).
        public static int MyMatchingCount { get; set; }

        static MatchClickRule() {
            EngineLoop.onReset += () => MyMatchingCount = 0;
        }

        public int minGroupSize = 2;

        public override void Initialize(SessionInfo session) {
            base.Initialize(session);
            MyMatchingCount = 0;
        }

        protected override IEnumerator Gameplay() {
            yield return StartCoroutine(Gravity());
            while (true) {
                bool ended = false;
                yield return StartCoroutine(EndOfMove(r => ended = r));
                if (ended) yield break;
                if (!HasGroup()) yield return StartCoroutine(ShuffleUntil(HasGroup));

                // A tap on a chip without a group does nothing, on a bomb it sets it off; with a booster
                // armed, the tap is its.
                WaitForMove();
                Slot tapped = null;
                List<Slot> group = new List<Slot>();
                while (group.Count < minGroupSize) {
                    yield return null;
                    if (GetMode() != PlayingMode.Wait) continue;
                    tapped = TakeTap();
                    group.Clear();
                    if (tapped && IsBoosterArmed()) break;
                    if (tapped && tapped.chip is IBomb) {
                        group.Add(tapped);
                        break;
                    }
                    if (tapped) MyMatcher(group, tapped);
                }
                if (group.Count == 0) {
                    yield return StartCoroutine(UseBooster(tapped));
                    yield return StartCoroutine(DeepStep());
                    continue;
                }

                SetMode(PlayingMode.Matching);
                session.SpendMove();
                MyMatchingCount = group.Count;
                // A group of five or more chips earns the rule's "BigGroup" score bonus.
                if (group.Count >= 5) Feedback.Play("BigGroup");
                bool matched = false;
                Slot partner = tapped.chip is IBomb ? tapped.nearStraightSlot.Values.FirstOrDefault(s => s && s.chip is IBomb) : null;
                if (partner) yield return StartCoroutine(Mix(partner.chip, tapped.chip, Content.GetPrefab<MatchThreeSwapRule>().mixes));
                else MyMatch(tapped, group, () => matched = true);
                while (!matched && !partner) yield return null;
                yield return StartCoroutine(Gravity());
                yield return StartCoroutine(Reactions());
                yield return StartCoroutine(DeepStep());
            }
        }

        Slot pressed;

        // A tap: the pointer pressed and released over the same slot.
        Slot TakeTap() {
            Slot result = null;
            if (Input.GetMouseButtonDown(0)) pressed = SlotAt(Input.mousePosition);
            if (Input.GetMouseButtonUp(0)) {
                Slot released = SlotAt(Input.mousePosition);
                if (released && released == pressed) result = released;
                pressed = null;
            }
            return result;
        }

        // The slot under a screen position.
        public static Slot SlotAt(Vector3 screenPosition) {
            Camera camera = Camera.main ? Camera.main : GameCamera.camera;
            if (!camera) return null;
            Vector3 point = camera.ScreenToWorldPoint(screenPosition);
            float half = FieldAssistant.SlotOffset / 2f;
            foreach (Slot slot in Slot.allActive.Values) {
                Vector3 p = slot.transform.position;
                if (Mathf.Abs(point.x - p.x) <= half && Mathf.Abs(point.y - p.y) <= half) return slot;
            }
            return null;
        }

        // The group of start: the matchable slots of the same colour joined to it through straight
        // neighbours, start first.
        public void MyMatcher(List<Slot> result, Slot start) {
            if (!start || !start.IsChipMatchable || !ItemColorUtils.IsColored(start.color)) return;
            ItemColor color = start.color;
            Queue<Slot> queue = new Queue<Slot>();
            if (!result.Contains(start)) result.Add(start);
            queue.Enqueue(start);
            while (queue.Count > 0) {
                Slot slot = queue.Dequeue();
                foreach (Slot near in slot.nearStraightSlot.Values) {
                    if (!near || result.Contains(near) || !near.IsChipMatchable) continue;
                    if (!ItemColorUtils.IsMatchWith(color, near.color)) continue;
                    result.Add(near);
                    queue.Enqueue(near);
                }
            }
        }

        // Hits the group as one match from origin (its score goes to the session) and calls
        // onComplete once its pieces are gone.
        public void MyMatch(Slot origin, List<Slot> group, Action onComplete) {
            StartCoroutine(Matching(origin, group.ToList(), onComplete));
        }

        // The match plays from the next frame, once the piece that started it has finished its own
        // part (a reactor hides itself after calling this).
        IEnumerator Matching(Slot origin, List<Slot> group, Action onComplete) {
            yield return null;
            matchDate++;
            session.matchCount++;
            HitContext context = new HitContext(group, HitReason.Matching, origin);
            List<ISlotContent> hit = group.Where(s => s).SelectMany(s => s.Content()).ToList();
            foreach (Slot slot in group)
                if (slot) slot.HitAndScore(context);
            float until = Time.time + 5f;
            while (hit.Any(c => c && c.isAlive && c.destroying) && Time.time < until) yield return null;
            if (onComplete != null) onComplete();
        }

        protected override void OnReactionPass() {
            MyMatchingCount = 0;
        }

        // Is there a group to tap?
        public bool HasGroup() {
            List<Slot> seen = new List<Slot>();
            foreach (Slot slot in Slot.allActive.Values) {
                if (seen.Contains(slot) || !slot.IsChipMatchable) continue;
                List<Slot> group = new List<Slot>();
                MyMatcher(group, slot);
                if (group.Count >= minGroupSize) return true;
                seen.AddRange(group);
            }
            return false;
        }
    }
}
