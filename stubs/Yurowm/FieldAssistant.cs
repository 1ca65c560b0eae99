// Replacement for the match-3 framework's FieldAssistant: builds the board of a session from its
// LevelDesign (slots, their pieces, random chips in the empty ones, the level extensions), adds and
// replaces content during play, lets chips fall (with what rides on them) and generators refill,
// gives board positions, and removes the whole field at the end.
// It is declared in the global namespace: MyGameData's `using static FieldAssistant;` cannot see the
// project-wide import of Yurowm.GameCore, and nothing names it qualified.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using Yurowm.GameCore;

public class FieldAssistant : MonoBehaviourAssistant<FieldAssistant> {
    // The Content prefab of the chip that fills the empty slots.
    public string defaultChip = "SimpleChip";
    // An optional Content prefab for the slots (a Slot component); a plain one is made otherwise.
    public string slotPrefab = "Slot";

    public Transform sceneFolder;
    [System.NonSerialized] public LevelDesign design;
    int width, height;

    public static float SlotOffset {
        get { return Project.main ? Project.main.slot_offset : 1f; }
    }

    public Vector3 GetPosition(int2 p) {
        Vector3 origin = sceneFolder ? sceneFolder.position : transform.position;
        return origin + new Vector3(p.x - (width - 1) / 2f, p.y - (height - 1) / 2f, 0) * SlotOffset;
    }

    public void CreateField(SessionInfo session) {
        ClearBoard();
        design = session.design;
        if (!design.IsLoaded()) design.Load();
        width = Mathf.Max(1, design.width);
        height = Mathf.Max(1, design.height);

        sceneFolder = new GameObject("Field").transform;
        sceneFolder.SetParent(transform, false);
        // A deep level's rows stand on the field's origin, row y between y and y + 1 slots up (the
        // deep mask is placed by row numbers).
        if (design.deep) sceneFolder.localPosition = new Vector3(0, height * SlotOffset / 2f, 0);

        foreach (SlotSettings settings in design.slots)
            CreateSlot(settings);
        Slot.LinkAll();
        Slot.RefreshAllActive();

        foreach (SlotSettings settings in design.slots) {
            Slot slot = Slot.all[settings.position];
            for (int i = 0; i < settings.content.Count; i++)
                CreateContent(session, slot, settings.content[i], i < settings.xContent.Count ? settings.xContent[i] : null);
        }
        // The walls cut the links between the slots that they stand between, once every wall has
        // noted its neighbours.
        MyDestroyableWall.InitalAll();

        foreach (Slot slot in Slot.all.Values.OrderBy(s => s.position.y).ThenBy(s => s.position.x))
            if (NeedsChip(slot)) Fill(session, slot);

        Slot.AllCulculateFallingSlot();

        foreach (ILevelExtension.LevelExtensionInfo info in design.extensions) {
            ILevelExtension prefab = info.prefab ? info.prefab : Content.GetPrefab<ILevelExtension>(info.name);
            if (!prefab) {
                Debug.LogError("FieldAssistant: no level extension '" + info.name + "'");
                continue;
            }
            info.prefab = prefab;
            ILevelExtension extension = Content.Emit(prefab);
            extension.transform.SetParent(sceneFolder, false);
            extension.Setup(info);
        }

        if (design.deep) {
            foreach (Slot slot in Slot.all.Values)
                slot.isActiveSlot = slot.position.y <= session.activeArea.up && slot.position.y >= session.activeArea.down;
            Slot.RefreshAllActive();
            Slot.AllCulculateFallingSlot();
            ShowActiveArea(session);
        } else if (GameCamera.main)
            GameCamera.main.ShowField(sceneFolder.position, Mathf.Max(width, height) * SlotOffset * 0.5f + GameCamera.main.fieldMargin);
    }

    // Frames the rows of the session's active area (the view of a deep level).
    public void ShowActiveArea(SessionInfo session) {
        if (!GameCamera.main) return;
        int rows = session.activeArea.up - session.activeArea.down + 1;
        Vector3 center = (GetPosition(new int2(0, session.activeArea.down)) + GetPosition(new int2(width - 1, session.activeArea.up))) / 2f;
        GameCamera.main.ShowField(center, Mathf.Max(width, rows) * SlotOffset * 0.5f + GameCamera.main.fieldMargin);
    }

    // New chips come in through generators and, on a deep level, through the top row of the view.
    static bool IsGenerator(Slot slot, SessionInfo session) {
        if (slot.generator) return true;
        return session != null && session.design != null && session.design.deep && slot.position.y == session.activeArea.up;
    }

    Slot CreateSlot(SlotSettings settings) {
        Slot slot = null;
        if (!string.IsNullOrEmpty(slotPrefab) && Content.GetPrefab<Slot>(slotPrefab))
            slot = Content.GetItem<Slot>(slotPrefab);
        if (!slot) slot = new GameObject("Slot").AddComponent<Slot>();
        slot.name = "Slot_" + settings.position.x + "_" + settings.position.y;
        slot.transform.SetParent(sceneFolder, false);
        slot.position = settings.position;
        slot.generator = settings.generator;
        slot.transform.position = GetPosition(settings.position);
        if (!slot.MychildRoot) slot.MychildRoot = Child(slot.transform, "ChildRoot");
        if (!slot.movingSlotRoot) slot.movingSlotRoot = Child(slot.transform, "MovingSlotRoot");
        Slot.all[settings.position] = slot;
        return slot;
    }

    static Transform Child(Transform parent, string name) {
        Transform t = new GameObject(name).transform;
        t.SetParent(parent, false);
        return t;
    }

    void CreateContent(SessionInfo session, Slot slot, SlotContent info, XElement xContent) {
        ISlotContent prefab = Content.GetPrefab<ISlotContent>(info.name);
        if (!prefab) {
            Debug.LogError("FieldAssistant: no slot content '" + info.name + "' at " + slot.position);
            return;
        }
        if (prefab is ILevelRuleExclusive exclusive && session.rule && !exclusive.IsCompatibleWith(session.rule)) {
            Debug.LogWarning("FieldAssistant: '" + info.name + "' does not play in " + session.rule.name);
            return;
        }
        if (prefab is IGoalExclusive goalExclusive && !session.design.goals.Any(g => Content.GetPrefab<ILevelGoal>(g.name) is ILevelGoal goal && goalExclusive.IsCompatibleWithGoal(goal))) {
            Debug.LogWarning("FieldAssistant: '" + info.name + "' plays with none of the goals of level " + session.design.number);
            return;
        }
        ISlotContent content = Content.Emit(prefab);
        content.transform.position = slot.transform.position;
        slot.AttachContent(content);
        // A big block covers the slots of its shape before it sets itself up.
        if (content is IBigBlock big) big.BigSetup(slot);
        if (content is IColored colored) {
            ItemColor c = info.HasParameter("color") ? info["color"].ItemColor : ItemColor.Unknown;
            colored.color = ItemColorUtils.IsPhysicalColor(c) ? session.MaskColor(c) : (c == ItemColor.Unknown ? session.GetRandomColor() : c);
            // Its setup reads the colour that it took, as the pieces that drop content hand it on.
            if (info.HasParameter("color")) {
                info = info.Clone();
                info["color"].ItemColor = colored.color;
            }
        }
        content.Deserialize(xContent ?? info.Serialize("content"), info);
        if (content is INeedToBeSetup setup) setup.OnSetupByContentInfo(slot, info);
    }

    static bool NeedsChip(Slot slot) {
        return slot.isTotalActiveSlot && !slot.chip && (!slot.block || slot.block.CanItContainChip());
    }

    // A random chip of the session's colours that makes no line of three with the chips below and
    // to the left.
    void Fill(SessionInfo session, Slot slot) {
        IChip prefab = Content.GetPrefab<IChip>(defaultChip);
        if (!prefab) return;
        List<ItemColor> colors = session.colorMask.Values.OrderBy(c => session.random.Next()).ToList();
        ItemColor color = colors.FirstOrDefault(c => !MakesLine(slot, c, Side.Left) && !MakesLine(slot, c, Side.Down));
        if (!colors.Contains(color)) color = session.GetRandomColor();
        Add(prefab, slot, color);
    }

    static bool MakesLine(Slot slot, ItemColor color, Side side) {
        Slot a = slot[side];
        Slot b = a ? a[side] : null;
        return a && b && a.chip && b.chip && a.color == color && b.color == color;
    }

    public T Add<T>(int2 position, ItemColor color) where T : ISlotContent {
        if (!Slot.all.TryGetValue(position, out Slot slot)) return null;
        return Add<T>(slot, color);
    }

    public T Add<T>(Slot slot, ItemColor color) where T : ISlotContent {
        T prefab = Content.GetPrefab<T>();
        if (!prefab) {
            Debug.LogError("FieldAssistant: no prefab of " + typeof(T).Name);
            return null;
        }
        return (T) Add(prefab, slot, color);
    }

    public IChip Add(IChip prefab, Slot slot) {
        return (IChip) Add(prefab, slot, ItemColor.Unknown);
    }

    // Puts a new content from prefab into slot (a random playable slot when null), replacing the
    // chip or block that is there. Unknown colour: a random colour of the session for coloured content.
    public ISlotContent Add(ISlotContent prefab, Slot slot, ItemColor color) {
        if (!prefab) return null;
        if (!slot) {
            List<Slot> free = Slot.allActive.Values.Where(s => s.IsChipMatchable && !(s.chip is IBomb)).ToList();
            if (free.Count == 0) return null;
            slot = free[Random.Range(0, free.Count)];
        }
        if (prefab is IChip && slot.chip) slot.chip.Kill();
        if (prefab is IBlock && slot.block) slot.block.Kill();
        ISlotContent content = Content.Emit(prefab);
        content.transform.position = slot.transform.position;
        slot.AttachContent(content);
        SetColor(content, color);
        if (content is INeedToBeSetup setup) setup.OnSetup(slot, color);
        return content;
    }

    static void SetColor(ISlotContent content, ItemColor color) {
        if (!(content is IColored colored)) return;
        SessionInfo session = SessionInfo.current;
        if (color == ItemColor.Unknown) color = session != null ? session.GetRandomColor() : ItemColor.Red;
        colored.color = color;
    }

    // A new content for slot, copied from reference, placed at the slot plus offset (where it
    // comes in from); with isGenerate it is counted as coming out of a generator.
    public ISlotContent CreateNewContent(IChip reference, Slot slot, Vector3 offset, ItemColor color, bool isGenerate) {
        ISlotContent content = Add(reference, slot, color);
        if (!content) return null;
        content.transform.position = slot.transform.position + offset;
        if (isGenerate) content.birthDate = -content.birthDate;
        return content;
    }

    // Can the slot take a falling chip?
    static bool CanTakeChip(Slot slot) {
        return slot && slot.isTotalActiveSlot && !slot.chip && (!slot.block || slot.block.CanItContainChip());
    }

    // Can the slot's chip fall out of it?
    static bool CanDropChip(Slot slot) {
        IChip chip = slot.chip;
        return chip && !chip.destroying && chip.isActiveContent && (!slot.block || slot.block is IMyGravitableItem) && !ISlotContent.gravityLockers.Contains(chip);
    }

    // One settling of the board: chips fall along each slot's falling sides into empty slots, and
    // each empty generator makes a new chip that comes in from above it. True when anything moved;
    // the chips keep their place in the world and Falling() then carries them to their slots.
    public bool GravityStep(SessionInfo session) {
        bool moved = false;
        bool again = true;
        Dictionary<Slot, int> generated = new Dictionary<Slot, int>();
        while (again) {
            again = false;
            foreach (Slot slot in Slot.allActive.Values.OrderBy(s => s.position.y).ThenBy(s => s.position.x).ToList()) {
                if (!CanDropChip(slot)) continue;
                if (slot.falling.Count == 0) slot.CulculateFallingSlot();
                foreach (var pair in slot.falling) {
                    Slot target = pair.Value;
                    if (!CanTakeChip(target)) continue;
                    IChip chip = slot.chip;
                    Vector3 position = chip.transform.position;
                    slot.DetachContent(chip);
                    target.AttachContent(chip);
                    chip.transform.position = position;
                    // What rides on the chip goes with it.
                    foreach (ISlotContent item in slot.Content().Where(x => x is IMyGravitableItem).ToList())
                        ((IMyGravitableItem) item).ChangeRootChip(target);
                    moved = again = true;
                    break;
                }
            }
            foreach (Slot slot in Slot.allActive.Values.Where(s => IsGenerator(s, session)).ToList()) {
                if (!CanTakeChip(slot)) continue;
                IChip prefab = Content.GetPrefab<IChip>(defaultChip);
                if (!prefab) break;
                generated.TryGetValue(slot, out int count);
                generated[slot] = ++count;
                ISlotContent chip = Add(prefab, slot, session != null ? session.GetRandomColor() : ItemColor.Unknown);
                Side up = slot.antigravitationFallingDirection.MirrorSide();
                int2 d = up.ToInt2();
                chip.transform.position = slot.transform.position + new Vector3(d.x, d.y, 0) * (SlotOffset * count);
                moved = again = true;
            }
        }
        return moved;
    }

    public float fallSpeed = 12f;

    // Carries every chip that is out of its slot's place to it, at fallSpeed.
    public IEnumerator Falling() {
        while (true) {
            bool any = false;
            foreach (Slot slot in Slot.all.Values.ToList()) {
                if (!slot || !slot.chip) continue;
                Transform t = slot.chip.transform;
                if (t.localPosition == Vector3.zero) continue;
                t.localPosition = Vector3.MoveTowards(t.localPosition, Vector3.zero, fallSpeed * Time.deltaTime);
                any = true;
            }
            if (!any) yield break;
            yield return null;
        }
    }

    Rect Bounds() {
        Vector3 min = GetPosition(new int2(0, 0)), max = GetPosition(new int2(width - 1, height - 1));
        float half = SlotOffset / 2f;
        return new Rect(min.x - half, min.y - half, max.x - min.x + SlotOffset, max.y - min.y + SlotOffset);
    }

    // A point beyond the field on the given side, offset slots away from its edge; stem is under
    // the middle of the bottom edge.
    public Vector3 GetCornerPosition(Side side, int offset) {
        Rect r = Bounds();
        float d = offset * SlotOffset;
        float cx = r.x + r.width / 2f, cy = r.y + r.height / 2f;
        float left = r.x - d, right = r.x + r.width + d, bottom = r.y - d, top = r.y + r.height + d;
        switch (side) {
            case Side.Up: return new Vector3(cx, top, 0);
            case Side.TR: return new Vector3(right, top, 0);
            case Side.Right: return new Vector3(right, cy, 0);
            case Side.BR: return new Vector3(right, bottom, 0);
            case Side.Down: return new Vector3(cx, bottom, 0);
            case Side.BL: return new Vector3(left, bottom, 0);
            case Side.Left: return new Vector3(left, cy, 0);
            case Side.TL: return new Vector3(left, top, 0);
            case Side.stem: return new Vector3(cx, r.y - d, 0);
            default: return new Vector3(cx, cy, 0);
        }
    }

    // A random point outside the field, x and y slots beyond its edges.
    public Vector3 GetFieldPositionRandomOutSide(float x = 1f, float y = 1f) {
        Rect r = Bounds();
        float dx = x * SlotOffset, dy = y * SlotOffset;
        switch (Random.Range(0, 4)) {
            case 0: return new Vector3(r.x - dx, Random.Range(r.y - dy, r.y + r.height + dy), 0);
            case 1: return new Vector3(r.x + r.width + dx, Random.Range(r.y - dy, r.y + r.height + dy), 0);
            case 2: return new Vector3(Random.Range(r.x - dx, r.x + r.width + dx), r.y - dy, 0);
            default: return new Vector3(Random.Range(r.x - dx, r.x + r.width + dx), r.y + r.height + dy, 0);
        }
    }

    // Ends the session's board: every live content, the slots and the rule.
    public void RemoveField() {
        ClearBoard();
        if (SessionInfo.current != null && SessionInfo.current.rule) {
            SessionInfo.current.rule.StopAllCoroutines();
            Destroy(SessionInfo.current.rule.gameObject);
        }
    }

    void ClearBoard() {
        ILiveContent.KillEverything();
        ISlotContent.gravityLockers.Clear();
        foreach (Slot slot in Slot.all.Values.ToList())
            if (slot) Destroy(slot.gameObject);
        Slot.all.Clear();
        Slot.allActive.Clear();
        if (sceneFolder) Destroy(sceneFolder.gameObject);
        sceneFolder = null;
    }
}
