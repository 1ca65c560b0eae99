namespace Solsalor.GameCore {
    /// <summary>
    /// A scripting define symbol that a build may set: the symbol, what it turns on, and a link to
    /// its page. The editor that lists them finds every inheritor.
    /// </summary>
    public abstract class IScriptingDefineSymbol {
        public abstract string GetSybmol();
        public abstract string GetDescription();
        public abstract string GetBerryLink();
    }
}
