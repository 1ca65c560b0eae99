// Replacement for the match-3 framework's ContentSelectorAttribute: marks a field that references a
// prefab of Content (in the editor it offered a list, filtered by type).
using System;

namespace Yurowm.GameCore {
    [AttributeUsage(AttributeTargets.Field)]
    public class ContentSelectorAttribute : Attribute {
        public readonly Type filter;

        public ContentSelectorAttribute() { }

        public ContentSelectorAttribute(Type filter) {
            this.filter = filter;
        }
    }
}
