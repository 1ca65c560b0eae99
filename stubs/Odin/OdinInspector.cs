// Stand-in for Odin Inspector (Sirenix.OdinInspector): editor attributes only; they change nothing
// when the game runs.
using System;

namespace Sirenix.OdinInspector {
    public enum ButtonSizes { Small, Medium, Large, Gigantic }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute {
        public ButtonAttribute() { }
        public ButtonAttribute(string name) { }
        public ButtonAttribute(string name, ButtonSizes size) { }
        public ButtonAttribute(ButtonSizes size) { }
    }

    public sealed class ShowInInspectorAttribute : Attribute { }
}
