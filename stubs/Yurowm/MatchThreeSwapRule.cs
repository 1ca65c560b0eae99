// Replacement for the match-3 framework's MatchThreeSwapRule: the swap mode. The player presses on a
// chip and drags it onto a straight neighbour: the two swap. A swap that makes no line of three of one
// colour swaps back and costs nothing; otherwise it spends a move, the lines clear (a line of four
// leaves a line bomb, of five a cross bomb, crossing lines a bomb), the board falls and refills, new
// lines clear in turn, and the reactions run. With no swap left, the chips are shuffled. Two special
// chips (bombs, mixable chips) swapped together play their mix instead, for a move.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class MatchThreeSwapRule : LevelRule {
        // What a swap would clear: its chips, and how good it is (the AI adds the goals' assessments).
        public class Solution {
            public int potential;
            public List<ISlotContent> contents = new List<ISlotContent>();
        }

        public class Move {
            public int2 from;
            public int2 to;
            public Solution solution;
        }

        // Lines of three or more of one colour that share slots.
        public class Match {
            public ItemColor color;
            public List<Slot> slots = new List<Slot>();
            public List<List<Slot>> horizontal = new List<List<Slot>>();
            public List<List<Slot>> vertical = new List<List<Slot>>();

            public int Longest() {
                return horizontal.Concat(vertical).Max(l => l.Count);
            }
        }

        // The bombs that the matches leave (Content prefab names).
        public string lineBombHorizontal = "HLineBomb";
        public string lineBombVertical = "VLineBomb";
        public string crossingBomb = "SimpleBomb";
        public string fiveBomb = "CrossBomb";
        public float swapTime = 0.15f;
        // The mixes of two special chips, by the names of their prefabs in either order (the scene's).
        public List<BombMix> mixes = new List<BombMix>();

        bool swapDone;
        Slot swapA, swapB;
        Slot pressed;
        bool dragged;

        protected override IEnumerator Gameplay() {
            yield return StartCoroutine(Gravity());
            yield return StartCoroutine(Cascade(null));
            while (true) {
                bool ended = false;
                yield return StartCoroutine(EndOfMove(r => ended = r));
                if (ended) yield break;
                for (int i = 0; i < 5 && FindMoves().Count == 0; i++) {
                    yield return StartCoroutine(ShuffleUntil(() => FindMoves().Count > 0 && FindMatches().Count == 0));
                    yield return StartCoroutine(Cascade(null));
                }

                swapDone = false;
                pressed = null;
                Slot boosterTarget = null;
                WaitForMove();
                while (!swapDone && !boosterTarget) {
                    yield return null;
                    if (GetMode() != PlayingMode.Wait) continue;
                    boosterTarget = ReadPointer();
                }

                if (boosterTarget) {
                    yield return StartCoroutine(UseBooster(boosterTarget));
                } else {
                    yield return StartCoroutine(Cascade(new[] { swapA, swapB }));
                    yield return StartCoroutine(Reactions());
                }
                yield return StartCoroutine(DeepStep());
            }
        }

        // The pointer pressed on a chip and moved half a slot away swaps it with the neighbour on that
        // side (or released over that neighbour). With a booster armed, a tap gives the slot it is for.
        Slot ReadPointer() {
            if (Input.GetMouseButtonDown(0)) {
                pressed = MatchClickRule.SlotAt(Input.mousePosition);
                dragged = false;
            }
            if (!pressed) return null;
            if (!dragged && (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))) {
                Slot target = DragTarget(pressed, Input.mousePosition);
                if (target) {
                    dragged = true;
                    if (!IsBoosterArmed()) StartCoroutine(SwapByPlayerRoutine(pressed, target));
                }
            }
            if (Input.GetMouseButtonUp(0)) {
                Slot released = MatchClickRule.SlotAt(Input.mousePosition);
                Slot tapped = !dragged && released == pressed ? pressed : null;
                pressed = null;
                if (tapped && IsBoosterArmed()) return tapped;
            }
            return null;
        }

        static Slot DragTarget(Slot from, Vector3 screenPosition) {
            Camera camera = Camera.main ? Camera.main : GameCamera.camera;
            if (!camera || !from) return null;
            Vector3 delta = camera.ScreenToWorldPoint(screenPosition) - from.transform.position;
            if (Mathf.Max(Mathf.Abs(delta.x), Mathf.Abs(delta.y)) < FieldAssistant.SlotOffset / 2f) return null;
            Side side = Mathf.Abs(delta.x) > Mathf.Abs(delta.y) ? (delta.x > 0 ? Side.Right : Side.Left) : (delta.y > 0 ? Side.Up : Side.Down);
            return from[side];
        }

        static bool CanSwap(Slot a, Slot b) {
            if (!a || !b || a == b || !a.nearStraightSlot.ContainsValue(b)) return false;
            return a.IsChipMatchable && b.IsChipMatchable && !a.block && !b.block;
        }

        // The player's swap of a and b (the AI's too): played only while the rule waits for a move.
        // No line: the chips swap back and the combo meter starts over. A line: a move is spent and
        // the rule clears it.
        public IEnumerator SwapByPlayerRoutine(Slot a, Slot b) {
            if (GetMode() != PlayingMode.Wait || swapDone || !CanSwap(a, b)) yield break;
            SetMode(PlayingMode.Matching);
            bool mix = IsSpecial(a.chip) && IsSpecial(b.chip);
            if (mix) yield return StartCoroutine(Mix(a.chip, b.chip, mixes));
            else yield return StartCoroutine(Swap(a, b));
            if (!mix && !FindMatches().Any(m => m.slots.Contains(a) || m.slots.Contains(b))) {
                MyComboPower.SetComboCount(MyComboPower.Combo.Reset);
                yield return StartCoroutine(Swap(a, b));
                WaitForMove();
                yield break;
            }
            session.BurnMove(MyComboPower.Combo.Add);
            swapA = a;
            swapB = b;
            swapDone = true;
        }

        static bool IsSpecial(IChip chip) {
            return chip is IBomb || chip is IMixable;
        }

        // The chips of a and b change places, moving over swapTime.
        IEnumerator Swap(Slot a, Slot b) {
            IChip ca = a.chip, cb = b.chip;
            Vector3 pa = ca.transform.position, pb = cb.transform.position;
            a.AttachContent(cb);
            b.AttachContent(ca);
            ca.transform.position = pa;
            cb.transform.position = pb;
            float t = 0f;
            while (t < 1f) {
                t = swapTime > 0f ? Mathf.Min(1f, t + Time.deltaTime / swapTime) : 1f;
                if (ca) ca.transform.position = Vector3.Lerp(pa, pb, t);
                if (cb) cb.transform.position = Vector3.Lerp(pb, pa, t);
                if (t < 1f) yield return null;
            }
            if (ca) ca.transform.localPosition = Vector3.zero;
            if (cb) cb.transform.localPosition = Vector3.zero;
        }

        // Clears the lines on the board, lets it fall and refill, and again while new lines appear.
        // The first clearing is the swap's: its bombs go where the swapped chips are.
        IEnumerator Cascade(Slot[] origins) {
            bool first = true;
            while (true) {
                List<Match> matches = FindMatches();
                if (matches.Count == 0) yield break;
                if (!first) MyComboPower.SetComboCount(MyComboPower.Combo.Add);
                yield return StartCoroutine(Clear(matches, first ? origins : null));
                first = false;
                yield return StartCoroutine(Gravity());
            }
        }

        IEnumerator Clear(List<Match> matches, Slot[] origins) {
            List<KeyValuePair<Slot, IChip>> bombs = new List<KeyValuePair<Slot, IChip>>();
            List<ItemColor> colors = new List<ItemColor>();
            foreach (Match match in matches) {
                matchDate++;
                session.matchCount++;
                Slot place;
                IChip bomb = BombOf(match, origins, out place);
                HitContext context = new HitContext(match.slots, HitReason.Matching, place);
                foreach (Slot slot in match.slots)
                    if (slot) slot.HitAndScore(context);
                if (bomb) {
                    bombs.Add(new KeyValuePair<Slot, IChip>(place, bomb));
                    colors.Add(match.color);
                }
            }
            yield return StartCoroutine(WaitForDestroying());
            for (int i = 0; i < bombs.Count; i++) {
                Slot slot = bombs[i].Key;
                if (slot && !slot.chip && slot.isTotalActiveSlot) FieldAssistant.main.Add(bombs[i].Value, slot, colors[i]);
            }
        }

        // The bomb that a match leaves, and where: five in a line, crossing lines, four in a line;
        // at the swapped chip in it, else where the lines cross, else in the line.
        IChip BombOf(Match match, Slot[] origins, out Slot place) {
            place = origins != null ? match.slots.FirstOrDefault(s => origins.Contains(s)) : null;
            string name = null;
            if (match.Longest() >= 5) name = fiveBomb;
            else if (match.horizontal.Count > 0 && match.vertical.Count > 0) {
                name = crossingBomb;
                if (!place) place = match.horizontal.SelectMany(l => l).FirstOrDefault(s => match.vertical.Any(v => v.Contains(s)));
            } else if (match.Longest() == 4) name = match.horizontal.Count > 0 ? lineBombHorizontal : lineBombVertical;
            if (!place) place = match.slots[match.slots.Count / 2];
            return string.IsNullOrEmpty(name) ? null : Content.GetPrefab<IChip>(name);
        }

        static bool Same(Slot slot, ItemColor color, Func<Slot, ItemColor> colorOf) {
            return slot && slot.IsChipMatchable && ItemColorUtils.IsPhysicalColor(color) && colorOf(slot) == color;
        }

        // The line of start's colour through start along the side and its mirror.
        static List<Slot> Line(Slot start, Side side, Func<Slot, ItemColor> colorOf) {
            List<Slot> line = new List<Slot> { start };
            ItemColor color = colorOf(start);
            if (!Same(start, color, colorOf)) return line;
            foreach (Side s in new[] { side.MirrorSide(), side }) {
                Slot next = start[s];
                while (Same(next, color, colorOf)) {
                    if (s == side) line.Add(next);
                    else line.Insert(0, next);
                    next = next[s];
                }
            }
            return line;
        }

        static ItemColor ColorOf(Slot slot) {
            return slot.color;
        }

        // Every line of three or more on the board, joined into matches where they share slots.
        public List<Match> FindMatches() {
            List<Match> matches = new List<Match>();
            foreach (Slot slot in Slot.allActive.Values.OrderBy(s => s.position.y).ThenBy(s => s.position.x)) {
                foreach (bool across in new[] { true, false }) {
                    List<Slot> line = Line(slot, across ? Side.Right : Side.Up, ColorOf);
                    if (line.Count < 3 || line[0] != slot) continue;
                    List<Match> joined = matches.Where(m => m.color == slot.color && m.slots.Any(line.Contains)).ToList();
                    Match match = new Match { color = slot.color };
                    foreach (Match m in joined) {
                        matches.Remove(m);
                        match.horizontal.AddRange(m.horizontal);
                        match.vertical.AddRange(m.vertical);
                    }
                    if (across) match.horizontal.Add(line);
                    else match.vertical.Add(line);
                    match.slots = match.horizontal.Concat(match.vertical).SelectMany(l => l).Distinct().ToList();
                    matches.Add(match);
                }
            }
            return matches;
        }

        // Every swap that makes a line, with what it would clear.
        public List<Move> FindMoves() {
            List<Move> moves = new List<Move>();
            foreach (Slot a in Slot.allActive.Values) {
                foreach (Side side in new[] { Side.Right, Side.Up }) {
                    Slot b = a[side];
                    if (!CanSwap(a, b) || a.color == b.color) continue;
                    Func<Slot, ItemColor> colorOf = s => s == a ? b.color : (s == b ? a.color : s.color);
                    List<Slot> cleared = new List<Slot>();
                    int potential = 0;
                    foreach (Slot p in new[] { a, b })
                        foreach (Side d in new[] { Side.Right, Side.Up }) {
                            List<Slot> line = Line(p, d, colorOf);
                            if (line.Count < 3) continue;
                            cleared.AddRange(line);
                            potential += line.Count + (line.Count - 3) * 3;
                        }
                    if (cleared.Count == 0) continue;
                    Solution solution = new Solution { potential = potential };
                    foreach (Slot s in cleared.Distinct()) {
                        IChip chip = s == a ? b.chip : (s == b ? a.chip : s.chip);
                        if (chip) solution.contents.Add(chip);
                    }
                    moves.Add(new Move { from = a.position, to = b.position, solution = solution });
                }
            }
            return moves;
        }
    }
}
