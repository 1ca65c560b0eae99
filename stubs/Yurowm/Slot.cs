// Replacement for the match-3 framework's Slot: one cell of the board. It holds at most one chip and
// one block plus any modifiers, knows its neighbours on the eight sides and where its content falls,
// passes hits to its content, and carries the conveyor (moving slot) state.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class Slot : MonoBehaviour {
        public static Dictionary<int2, Slot> all = new Dictionary<int2, Slot>();
        public static Dictionary<int2, Slot> allActive = new Dictionary<int2, Slot>();

        static Slot() {
            EngineLoop.onReset += () => {
                all.Clear();
                allActive.Clear();
            };
        }

        public int2 position;
        // New chips come into the board through this slot.
        public bool generator;

        public Dictionary<Side, Slot> nearSlot = new Dictionary<Side, Slot>();
        public Dictionary<Side, Slot> nearStraightSlot = new Dictionary<Side, Slot>();
        // The sides this slot's content falls to, with the slot there (null where none is open).
        public Dictionary<Side, Slot> falling = new Dictionary<Side, Slot>();
        public Side antigravitationFallingDirection { get; set; } = Side.Down;
        public bool _IsExceptCulculateFallingSlot { get; set; }
        // Sides closed by a wall.
        public List<Side> lDWallSide { get; set; } = new List<Side>();

        public Transform MychildRoot;
        public Transform movingSlotRoot;

        IChip _chip;
        IBlock _block;
        readonly List<ISlotContent> modifiers = new List<ISlotContent>();

        public bool isActiveSlot = true;
        bool _isMyActiveSlot = true;
        public bool isMyActiveSlot {
            get { return _isMyActiveSlot; }
            set {
                _isMyActiveSlot = value;
                RefreshActive();
            }
        }
        public bool isTotalActiveSlot { get { return isActiveSlot && _isMyActiveSlot; } }
        public bool _IsMatchable { get; set; } = true;
        public bool isPressed;

        // Conveyor state, set by the conveyor extension.
        public bool isMovingSlot { get; set; }
        public bool isStartMovingSlot { get; set; }
        public bool isEndMovingSlot { get; set; }
        public Slot nextMovingSlot { get; set; }
        public Side movingDirection { get; set; } = Side.None;
        public bool IsProcessMovingSlot { get; private set; }
        public float movingTime = 0.3f;
        readonly List<MovingSlotDirectionGuide> movingGuides = new List<MovingSlotDirectionGuide>();

        public Slot this[Side side] {
            get { return nearSlot.TryGetValue(side, out Slot s) ? s : null; }
        }

        public IChip chip {
            get { return _chip ? _chip : null; }
            set {
                if (_chip == value) return;
                IChip old = _chip;
                _chip = value;
                if (old && old.slot == this) old.slot = null;
                if (value) Place(value);
            }
        }

        public IBlock block {
            get { return _block ? _block : null; }
            set {
                if (_block == value) return;
                IBlock old = _block;
                _block = value;
                if (old && old.slot == this) old.slot = null;
                if (value) Place(value);
            }
        }

        public IEnumerable<ISlotContent> GetAllModifier {
            get { return modifiers.Where(x => x).ToList(); }
        }

        public ItemColor color {
            get {
                IColored c = chip ? chip.colored : null;
                return c != null ? c.color : ItemColor.Uncolored;
            }
        }

        // Matchable: an active slot that no piece (a cloud, a closed gate) keeps out of the play.
        public bool IsMatchable {
            get { return isTotalActiveSlot && _IsMatchable; }
        }

        // A matchable slot whose chip is free to match (no block over it, or one that lets it play).
        public bool IsChipMatchable {
            get {
                if (!IsMatchable) return false;
                if (!chip || chip.destroying || !chip.isActiveContent) return false;
                return !block || block.CanItContainChip();
            }
        }

        // A big object stays in the slot it stands on; the other slots that it covers only hold it.
        void Place(ISlotContent content) {
            if (content is IBigObject && content.slot && content.slot != this) return;
            if (content.slot && content.slot != this) content.slot.DetachContent(content);
            content.slot = this;
            content.transform.SetParent(transform, true);
        }

        public void AttachContent(ISlotContent content) {
            if (!content) return;
            if (content is IChip c) {
                if (chip && chip != c) DetachContent(chip);
                chip = c;
            } else if (content is IBlock b) {
                if (block && block != b) DetachContent(block);
                block = b;
            } else {
                if (!modifiers.Contains(content)) modifiers.Add(content);
                Place(content);
            }
            content.transform.localPosition = Vector3.zero;
        }

        public void DetachContent(ISlotContent content) {
            if (!content) {
                modifiers.RemoveAll(x => !x);
                return;
            }
            if (_chip == content) _chip = null;
            if (_block == content) _block = null;
            modifiers.Remove(content);
            if (content.slot == this) content.slot = null;
        }

        public IEnumerable<ISlotContent> Content() {
            List<ISlotContent> result = new List<ISlotContent>();
            if (block) result.Add(block);
            if (chip) result.Add(chip);
            result.AddRange(modifiers.Where(x => x));
            return result;
        }

        // What a player's touch or a hit meets first: the block, else the chip.
        public ISlotContent GetCurrentContent() {
            if (block) return block;
            if (chip) return chip;
            return null;
        }

        // The same, falling back on a modifier when the slot has neither.
        public ISlotContent MyGetCurrentContent() {
            ISlotContent c = GetCurrentContent();
            if (c) return c;
            return modifiers.FirstOrDefault(x => x);
        }

        // Hits the content: the block takes it when there is one (the chip under it is spared unless
        // the block lets it play; a block that hits pass by takes none); modifiers are hit too, those
        // that hits can break (destroyable, layered or the game's destroyable modifiers; marks such
        // as exits stay). Returns the score.
        public int Hit(HitContext context) {
            if (!isTotalActiveSlot) return 0;
            int score = 0;
            if (block) {
                if (!(block is IDontHitableBlock)) score += block.Hit(context);
                if (chip && block && block.CanItContainChip()) score += chip.Hit(context);
            } else if (chip) {
                score += chip.Hit(context);
            }
            foreach (ISlotContent m in modifiers.Where(x => x && (x is IDestroyable || x is ILayered || x is IMyDestroyableModifier)).ToList())
                score += m.Hit(context);
            return score;
        }

        public void HitAndScore(HitContext context) {
            int score = Hit(context);
            if (score > 0 && SessionInfo.current != null) SessionInfo.current.AddScorePoint(score);
        }

        public void HitAndScore() {
            HitAndScore(new HitContext(this, HitReason.Unknown));
        }

        public void HitAndScoreBooster() {
            HitAndScore(new HitContext(this, HitReason.Booster));
        }

        public void Repaint(ItemColor color) {
            if (!chip) return;
            IColored c = chip.colored;
            if (c != null && ItemColorUtils.IsPhysicalColor(c.color)) c.color = color;
        }

        // Falling targets: the gravity sides already chosen (by anti-gravity), or straight down;
        // a side is open when an active slot is there and no wall closes it.
        public void CulculateFallingSlot() {
            if (_IsExceptCulculateFallingSlot) return;
            List<Side> sides = falling.Keys.ToList();
            if (sides.Count == 0) sides.Add(antigravitationFallingDirection);
            falling.Clear();
            foreach (Side side in sides) {
                Slot target = this[side];
                bool open = target && target.isTotalActiveSlot && !lDWallSide.Contains(side) && !target.lDWallSide.Contains(side.MirrorSide());
                falling[side] = open ? target : null;
            }
        }

        public static void AllCulculateFallingSlot() {
            foreach (Slot s in all.Values.ToList())
                if (s) s.CulculateFallingSlot();
        }

        // Links every slot to its neighbours.
        public static void LinkAll() {
            foreach (Slot s in all.Values) {
                s.nearSlot.Clear();
                s.nearStraightSlot.Clear();
                for (Side side = Side.Up; side <= Side.TL; side++) {
                    all.TryGetValue(s.position + side.ToInt2(), out Slot near);
                    s.nearSlot[side] = near;
                    if (side.IsStraight()) s.nearStraightSlot[side] = near;
                }
            }
        }

        void RefreshActive() {
            if (isTotalActiveSlot && all.ContainsKey(position)) allActive[position] = this;
            else allActive.Remove(position);
        }

        public static void RefreshAllActive() {
            allActive.Clear();
            foreach (var pair in all)
                if (pair.Value && pair.Value.isTotalActiveSlot) allActive[pair.Key] = pair.Value;
        }

        // Deep levels: only the rows of the session's active area play; the rest wait below or above.
        public static void DeActiveDeepModeSlot() {
            SessionInfo session = SessionInfo.current;
            if (session == null) return;
            foreach (Slot s in all.Values) {
                if (!s) continue;
                s.isActiveSlot = s.position.y <= session.activeArea.up && s.position.y >= session.activeArea.down;
            }
            RefreshAllActive();
            AllCulculateFallingSlot();
        }

        public void LocateMovingSlotEffect(MovingSlotDirectionGuide guide) {
            if (!guide) return;
            Transform root = movingSlotRoot ? movingSlotRoot : transform;
            guide.transform.SetParent(root, false);
            guide.transform.Reset();
            guide.transform.localEulerAngles = Vector3.zero;
            movingGuides.Add(guide);
        }

        // Carries the slot's conveyor items to the next slot of the chain; the reaction then hands
        // them over.
        public void ActiveMovingSlot() {
            if (!isMovingSlot || !nextMovingSlot || !gameObject.activeInHierarchy) return;
            StartCoroutine(MovingRoutine());
        }

        IEnumerator MovingRoutine() {
            IsProcessMovingSlot = true;
            foreach (MovingSlotDirectionGuide g in movingGuides)
                if (g) g.SetEffect(true);
            List<Transform> items = Content().Where(x => x is IMyMovingSlotItem).Select(x => x.transform).ToList();
            Vector3 from = transform.position;
            Vector3 to = nextMovingSlot.transform.position;
            bool wrap = isEndMovingSlot;
            // What slides off the end of an open belt comes into its start as a stand-in copy meanwhile.
            List<IMyMovingSlotItem> leaving = wrap ? Content().OfType<IMyMovingSlotItem>().ToList() : new List<IMyMovingSlotItem>();
            List<Transform> standIns = leaving.Select(x => x.EndSlotMovingStart()).Where(x => x).ToList();
            Vector3 entry = to - Direction(nextMovingSlot.movingDirection) * FieldAssistant.SlotOffset;
            float t = 0f;
            while (t < 1f) {
                t = movingTime > 0f ? Mathf.Min(1f, t + Time.deltaTime / movingTime) : 1f;
                Vector3 p = wrap ? from + Direction(movingDirection) * (t * FieldAssistant.SlotOffset) : Vector3.Lerp(from, to, t);
                foreach (Transform item in items)
                    if (item) item.position = p;
                foreach (Transform standIn in standIns)
                    if (standIn) standIn.position = Vector3.Lerp(entry, to, t);
                if (t < 1f) yield return null;
            }
            foreach (IMyMovingSlotItem item in leaving)
                item.EndSlotMovingFinish();
            foreach (MovingSlotDirectionGuide g in movingGuides)
                if (g) g.SetEffect(false);
            IsProcessMovingSlot = false;
        }

        static Vector3 Direction(Side side) {
            int2 d = side.ToInt2();
            return new Vector3(d.x, d.y, 0);
        }

        void OnDestroy() {
            if (all.TryGetValue(position, out Slot s) && s == this) {
                all.Remove(position);
                allActive.Remove(position);
            }
        }
    }
}
