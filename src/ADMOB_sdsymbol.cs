/*
 * Supplies the ADMOB scripting define symbol and its AdMob description to the define-symbol
 * system; GetBerryLink returns null.
 */
using UnityEngine;

public class ADMOB_sdsymbol : Solsalor.GameCore.IScriptingDefineSymbol
{
    override public string GetBerryLink()
    {
        return null;
    }

    override public string GetDescription()
    {
        return "The implementation of Google AdMob advertising network. Requires AdMob SDK";
    }

    override public string GetSybmol()
    {
        return "ADMOB";
    }
}
