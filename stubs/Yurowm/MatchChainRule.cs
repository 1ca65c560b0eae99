// Replacement for the match-3 framework's MatchChainRule: the chain mode. The player presses on a chip
// and drags through neighbours of its colour (straight or diagonal); each joins the chain (Slot.isPressed),
// going back over the one before undoes the last. Released, a chain of minChain or more is hit as one
// match and spends a move, and the first of the combinations that suits its length leaves its bomb
// where the chain ended; a shorter chain does nothing. The board falls and refills and the reactions
// run; with no chain left, the chips are shuffled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class MatchChainRule : LevelRule {
        // A chain of minCount or more makes the bomb (a Content prefab name).
        [Serializable]
        public class Combination {
            public int minCount;
            public string bombName;

            public Combination() { }

            public Combination(int minCount, string bombName) {
                this.minCount = minCount;
                this.bombName = bombName;
            }

            public IChip bomb {
                get { return string.IsNullOrEmpty(bombName) ? null : Content.GetPrefab<IChip>(bombName); }
            }

            public bool IsSuitable(Slot[] chain) {
                return chain != null && chain.Length >= minCount && bomb;
            }
        }

        public int minChain = 3;
        // In order of priority: the first that suits a chain is the one it makes.
        public List<Combination> combinations = new List<Combination> {
            new Combination(9, "CrossBomb"),
            new Combination(7, "SimpleBomb"),
            new Combination(5, "HLineBomb")
        };

        // The colour of the chain being drawn.
        public ItemColor stackColor { get; private set; } = ItemColor.Unknown;

        readonly List<Slot> chain = new List<Slot>();
        MatchChainCombinationIndicator indicator;

        protected override void EmitHelpers() {
            base.EmitHelpers();
            MatchChainCombinationIndicator prefab = Content.GetPrefab<MatchChainCombinationIndicator>();
            if (!prefab) return;
            indicator = Content.Emit(prefab);
            indicator.mcRule = this;
            GameObject root = ObjectTag.GetFirst("RuleHelpers");
            if (root) indicator.transform.SetParent(root.transform, false);
        }

        protected override IEnumerator Gameplay() {
            yield return StartCoroutine(Gravity());
            while (true) {
                bool ended = false;
                yield return StartCoroutine(EndOfMove(r => ended = r));
                if (ended) yield break;
                if (!HasChain()) yield return StartCoroutine(ShuffleUntil(HasChain));

                WaitForMove();
                Slot boosterTarget = null;
                List<Slot> made = null;
                while (made == null && !boosterTarget) {
                    yield return null;
                    made = ReadPointer(out boosterTarget);
                }

                if (boosterTarget) yield return StartCoroutine(UseBooster(boosterTarget));
                else {
                    SetMode(PlayingMode.Matching);
                    session.SpendMove();
                    yield return StartCoroutine(Clear(made));
                    yield return StartCoroutine(Gravity());
                    yield return StartCoroutine(Reactions());
                }
                yield return StartCoroutine(DeepStep());
            }
        }

        // Draws the chain with the pointer; gives the chain when it is released long enough.
        List<Slot> ReadPointer(out Slot boosterTarget) {
            boosterTarget = null;
            if (Input.GetMouseButtonDown(0)) {
                ClearChain();
                Slot slot = MatchClickRule.SlotAt(Input.mousePosition);
                if (slot && slot.IsChipMatchable && ItemColorUtils.IsPhysicalColor(slot.color)) {
                    stackColor = slot.color;
                    Push(slot);
                } else if (slot && IsBoosterArmed()) {
                    chain.Add(slot);
                }
            }
            if (chain.Count == 0) return null;
            if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0)) Extend(MatchClickRule.SlotAt(Input.mousePosition));
            if (!Input.GetMouseButtonUp(0)) return null;

            List<Slot> result = chain.ToList();
            Slot released = MatchClickRule.SlotAt(Input.mousePosition);
            ClearChain();
            if (IsBoosterArmed() && result.Count == 1 && released == result[0]) {
                boosterTarget = released;
                return null;
            }
            return result.Count >= minChain ? result : null;
        }

        void Extend(Slot slot) {
            if (!slot || chain.Count == 0) return;
            Slot last = chain[chain.Count - 1];
            if (slot == last) return;
            if (chain.Count > 1 && slot == chain[chain.Count - 2]) {
                last.isPressed = false;
                chain.RemoveAt(chain.Count - 1);
                Project.onStackCountChanged.Invoke();
                return;
            }
            if (chain.Contains(slot) || !last.nearSlot.ContainsValue(slot)) return;
            if (!slot.IsChipMatchable || slot.color != stackColor || !ItemColorUtils.IsPhysicalColor(stackColor)) return;
            Push(slot);
        }

        void Push(Slot slot) {
            slot.isPressed = true;
            chain.Add(slot);
            Project.onStackCountChanged.Invoke();
        }

        void ClearChain() {
            if (chain.Count == 0) return;
            foreach (Slot slot in chain)
                if (slot) slot.isPressed = false;
            chain.Clear();
            Project.onStackCountChanged.Invoke();
        }

        // The chain is hit as one match; its combination's bomb takes the place of its last chip.
        IEnumerator Clear(List<Slot> slots) {
            matchDate++;
            session.matchCount++;
            Slot last = slots[slots.Count - 1];
            ItemColor color = stackColor;
            Combination combination = combinations.FirstOrDefault(c => c != null && c.IsSuitable(slots.ToArray()));
            HitContext context = new HitContext(slots, HitReason.Matching, last);
            foreach (Slot slot in slots)
                if (slot) slot.HitAndScore(context);
            yield return StartCoroutine(WaitForDestroying());
            if (combination != null && last && !last.chip && last.isTotalActiveSlot) {
                FieldAssistant.main.Add(combination.bomb, last, color);
                if (indicator) indicator.FireAni();
            }
            stackColor = ItemColor.Unknown;
        }

        // Is there a chain of minChain to draw?
        public bool HasChain() {
            List<Slot> seen = new List<Slot>();
            foreach (Slot slot in Slot.allActive.Values) {
                if (seen.Contains(slot) || !slot.IsChipMatchable || !ItemColorUtils.IsPhysicalColor(slot.color)) continue;
                List<Slot> group = new List<Slot> { slot };
                Queue<Slot> queue = new Queue<Slot>();
                queue.Enqueue(slot);
                while (queue.Count > 0)
                    foreach (Slot near in queue.Dequeue().nearSlot.Values) {
                        if (!near || group.Contains(near) || !near.IsChipMatchable || near.color != slot.color) continue;
                        group.Add(near);
                        queue.Enqueue(near);
                    }
                if (group.Count >= minChain) return true;
                seen.AddRange(group);
            }
            return false;
        }
    }
}
