/*
 * Supplies the CHARTBOOST scripting define symbol and its Chartboost description to the
 * define-symbol system; GetBerryLink returns null.
 */
using UnityEngine;

public class CHARTBOOST_sdsymbol : Solsalor.GameCore.IScriptingDefineSymbol
{
    override public string GetBerryLink()
    {
        return null;
    }

    override public string GetDescription()
    {
        return "The implementation of Chartboost advertising network. Requires Chartboost SDK";
    }

    override public string GetSybmol()
    {
        return "CHARTBOOST";
    }
}
