// Replacement for the match-3 framework's SlotTagRendererAttribute: how a kind of slot content is
// drawn on the text view of a level (its tag letter, colours, and order among a slot's tags).
namespace Yurowm.GameCore {
    [System.AttributeUsage(System.AttributeTargets.Class, Inherited = false)]
    public class SlotTagRendererAttribute : System.Attribute {
        public readonly char tag;
        public readonly System.ConsoleColor foreground;
        public readonly System.ConsoleColor background;
        public readonly int order;

        public SlotTagRendererAttribute(char tag, System.ConsoleColor foreground, System.ConsoleColor background, int order) {
            this.tag = tag;
            this.foreground = foreground;
            this.background = background;
            this.order = order;
        }
    }
}
