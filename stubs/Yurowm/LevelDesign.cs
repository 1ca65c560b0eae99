// Replacement for the match-3 framework's LevelDesign: one level's data, read from the framework's
// level file (plain XML, see Resources/ClickMode/_Num_1.xml). Preload reads the number and header;
// Load reads the slots, their pieces, the goals and the extensions.
//   <level number rule moves colors star1 star2 star3 [hard deep combo matchReaction matchReactionCount booster]>
//     <goals><goal name="..." key="value"/></goals>
//     <slots><slot x y [generator]><content name="..." key="value"/></slot></slots>
//     <extensions><extension name="..."><slot x y key="value"/></extension></extensions>
//   </level>
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class LevelDesign {
        static LevelDesign _selected;
        public static LevelDesign selected { get { return _selected; } set { _selected = value; } }

        static LevelDesign() {
            EngineLoop.onReset += () => _selected = null;
        }

        public int number { get; set; }
        public string levelRulType = "";
        public int movesCount = 20;
        public int colorCount = 4;
        public int firstStarScore, secondStarScore, thirdStarScore;
        public bool hard;
        public bool deep;
        public int comboNumber;
        public bool isActiveMatchReaction;
        public int requireMatchReactionCount;
        public int width, height;
        // A booster (Content prefab name) that the level offers armed and free at its start.
        public string booster = "";

        public List<SlotSettings> slots = new List<SlotSettings>();
        public List<LevelGoalInfo> goals = new List<LevelGoalInfo>();
        public List<ILevelExtension.LevelExtensionInfo> extensions = new List<ILevelExtension.LevelExtensionInfo>();

        XElement source;
        bool loaded;

        // The rule prefab named by the level (registered in Content under levelRulType).
        public LevelRule type {
            get { return string.IsNullOrEmpty(levelRulType) ? null : Content.GetPrefab<LevelRule>(levelRulType); }
        }

        public bool IsLoaded() { return loaded; }

        public static LevelDesign Preload(string text) {
            XElement x = XElement.Parse(text);
            LevelDesign d = new LevelDesign();
            d.source = x;
            d.ReadHeader(x);
            return d;
        }

        public static LevelDesign Deserialize(XElement x) {
            if (x.Name.LocalName != "level" && x.Element("level") != null) x = x.Element("level");
            LevelDesign d = new LevelDesign();
            d.source = x;
            d.ReadHeader(x);
            return d.Load();
        }

        public LevelDesign Load() {
            if (loaded || source == null) return this;
            ReadBody(source);
            loaded = true;
            return this;
        }

        static string Value(XElement x, string key) {
            XAttribute a = x.Attribute(key);
            if (a != null) return a.Value;
            XElement e = x.Element(key);
            return e != null && !e.HasElements ? e.Value : null;
        }

        static int Int(XElement x, string key, int def = 0) {
            string v = Value(x, key);
            return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : def;
        }

        static bool Bool(XElement x, string key) {
            string v = Value(x, key);
            return v == "1" || (v != null && v.ToLowerInvariant() == "true");
        }

        void ReadHeader(XElement x) {
            number = Int(x, "number");
            levelRulType = Value(x, "rule") ?? "";
            movesCount = Int(x, "moves", 20);
            colorCount = Mathf.Clamp(Int(x, "colors", 4), 1, ItemColorUtils.physicalColors.Length);
            firstStarScore = Int(x, "star1");
            secondStarScore = Int(x, "star2");
            thirdStarScore = Int(x, "star3");
            hard = Bool(x, "hard");
            deep = Bool(x, "deep");
            comboNumber = Int(x, "combo");
            isActiveMatchReaction = Bool(x, "matchReaction");
            requireMatchReactionCount = Int(x, "matchReactionCount");
            width = Int(x, "width");
            height = Int(x, "height");
            booster = Value(x, "booster") ?? "";
        }

        static IEnumerable<XElement> List(XElement x, string list, string item) {
            XElement l = x.Element(list);
            return l != null ? l.Elements(item) : Enumerable.Empty<XElement>();
        }

        void ReadBody(XElement x) {
            slots.Clear();
            foreach (XElement xs in List(x, "slots", "slot")) {
                SlotSettings s = new SlotSettings(new int2(Int(xs, "x"), Int(xs, "y")));
                s.generator = Bool(xs, "generator");
                foreach (XElement xc in xs.Elements("content")) {
                    s.content.Add(SlotContent.Deserialize(xc));
                    s.xContent.Add(xc);
                }
                slots.Add(s);
            }
            if (slots.Count > 0) {
                width = Mathf.Max(width, slots.Max(s => s.position.x) + 1);
                height = Mathf.Max(height, slots.Max(s => s.position.y) + 1);
            }

            goals = List(x, "goals", "goal").Select(LevelGoalInfo.Deserialize).ToList();

            extensions.Clear();
            foreach (XElement xe in List(x, "extensions", "extension")) {
                ILevelExtension.LevelExtensionInfo info = new ILevelExtension.LevelExtensionInfo();
                info.name = Value(xe, "name");
                info.prefab = Content.GetPrefab<ILevelExtension>(info.name);
                foreach (XElement xs in xe.Elements("slot")) {
                    SlotExtension s = new SlotExtension(new int2(Int(xs, "x"), Int(xs, "y")));
                    s.parameters = LevelParameter.Read(xs, "x", "y");
                    info.slots[s.position] = s;
                }
                extensions.Add(info);
            }
        }

        public XElement Serialize() {
            XElement x = new XElement("level",
                new XAttribute("number", number), new XAttribute("rule", levelRulType ?? ""),
                new XAttribute("moves", movesCount), new XAttribute("colors", colorCount),
                new XAttribute("star1", firstStarScore), new XAttribute("star2", secondStarScore), new XAttribute("star3", thirdStarScore));
            if (hard) x.Add(new XAttribute("hard", true));
            if (deep) x.Add(new XAttribute("deep", true));
            if (comboNumber != 0) x.Add(new XAttribute("combo", comboNumber));
            if (!string.IsNullOrEmpty(booster)) x.Add(new XAttribute("booster", booster));
            if (isActiveMatchReaction) x.Add(new XAttribute("matchReaction", true), new XAttribute("matchReactionCount", requireMatchReactionCount));
            x.Add(new XElement("goals", goals.Select(g => g.Serialize("goal"))));
            x.Add(new XElement("slots", slots.Select(s => {
                XElement xs = new XElement("slot", new XAttribute("x", s.position.x), new XAttribute("y", s.position.y));
                if (s.generator) xs.Add(new XAttribute("generator", true));
                for (int i = 0; i < s.content.Count; i++)
                    xs.Add(i < s.xContent.Count ? new XElement(s.xContent[i]) : s.content[i].Serialize("content"));
                return xs;
            })));
            if (extensions.Count > 0)
                x.Add(new XElement("extensions", extensions.Select(e => new XElement("extension", new XAttribute("name", e.name ?? ""),
                    e.slots.Values.Select(s => {
                        XElement xs = new XElement("slot", new XAttribute("x", s.position.x), new XAttribute("y", s.position.y));
                        foreach (LevelParameter p in s.parameters) xs.Add(new XAttribute(p.name, p.Text));
                        return xs;
                    })))));
            return x;
        }
    }
}
