// Replacement for the match-3 framework's level data of one piece (SlotContent) and its typed
// parameters (LevelParameter). In the level file a piece is <content name="..." key="value" .../>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Yurowm.GameCore {
    public class LevelParameter {
        public string name;
        string value = "";

        public LevelParameter(string name, string value = "") {
            this.name = name;
            this.value = value ?? "";
        }

        public string Text { get { return value; } set { this.value = value ?? ""; } }

        public int Int {
            get { return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : (int) Float; }
            set { this.value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public float Float {
            get { return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f; }
            set { this.value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public bool Bool {
            get { return value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase); }
            set { this.value = value ? "true" : "false"; }
        }

        public ItemColor ItemColor {
            get { return Enum.TryParse(value, true, out ItemColor c) ? c : ItemColor.Unknown; }
            set { this.value = value.ToString(); }
        }

        public LevelParameter Clone() { return new LevelParameter(name, value); }

        // The same key: equal names, or two spellings of the same side (a Side is written by its ToString()).
        internal bool Is(string key) {
            if (name == key) return true;
            return Enum.TryParse(name, out Side a) && Enum.TryParse(key, out Side b) && a == b && a != Side.None;
        }

        // The parameters of an element: its attributes, and its simple child elements (the form that
        // a level converted from JSON takes).
        internal static List<LevelParameter> Read(XElement x, params string[] skip) {
            return x.Attributes().Where(a => !skip.Contains(a.Name.LocalName))
                .Select(a => new LevelParameter(a.Name.LocalName, a.Value))
                .Concat(x.Elements().Where(e => !e.HasElements && !skip.Contains(e.Name.LocalName))
                    .Select(e => new LevelParameter(e.Name.LocalName, e.Value)))
                .ToList();
        }
    }

    public class SlotContent {
        public string name { get; set; }
        public List<LevelParameter> parameters = new List<LevelParameter>();

        public SlotContent() { }

        public SlotContent(string name) {
            this.name = name;
        }

        // A missing parameter reads as an empty one (0, false, Unknown); setting through it adds it.
        public LevelParameter this[string key] {
            get {
                LevelParameter p = parameters.Find(x => x.Is(key));
                if (p == null) {
                    p = new LevelParameter(key);
                    parameters.Add(p);
                }
                return p;
            }
        }

        public bool HasParameter(string key) {
            return parameters.Any(x => x.Is(key) && x.Text != "");
        }

        public SlotContent Clone() {
            SlotContent c = new SlotContent(name);
            c.parameters = parameters.Select(x => x.Clone()).ToList();
            return c;
        }

        public XElement Serialize(string elementName) {
            XElement x = new XElement(elementName, new XAttribute("name", name ?? ""));
            foreach (LevelParameter p in parameters)
                if (p.Text != "") x.Add(new XAttribute(p.name, p.Text));
            return x;
        }

        public static SlotContent Deserialize(XElement x) {
            string name = (string) x.Attribute("name") ?? (string) x.Element("name") ?? x.Name.LocalName;
            SlotContent c = new SlotContent(name);
            c.parameters = LevelParameter.Read(x, "name");
            return c;
        }
    }

    // One slot of a level: its place, whether new chips come out of it, and its pieces.
    public class SlotSettings {
        public int2 position;
        public bool generator;
        public List<SlotContent> content = new List<SlotContent>();
        // The pieces' own elements of the level file, each read by the piece's Deserialize.
        public List<XElement> xContent = new List<XElement>();

        public SlotSettings(int2 position) {
            this.position = position;
        }
    }

    // Data of one slot for a level extension: <slot x=".." y=".." key="value" .../>.
    public class SlotExtension {
        public int2 position;
        public List<LevelParameter> parameters = new List<LevelParameter>();

        public SlotExtension(int2 position) {
            this.position = position;
        }

        public LevelParameter this[string key] {
            get {
                LevelParameter p = parameters.Find(x => x.Is(key));
                return p ?? new LevelParameter(key);
            }
        }

        public bool HasParameter(string key) {
            return parameters.Any(x => x.Is(key));
        }
    }
}
