/*
 * Supplies the COUNTLY scripting define symbol and its Countly description to the define-symbol
 * system; GetBerryLink returns null.
 */
using UnityEngine;

public class COUNTLY_sdsymbol : Solsalor.GameCore.IScriptingDefineSymbol
{
    override public string GetBerryLink()
    {
        return null;
    }

    override public string GetDescription()
    {
        return "The implementation of Count.ly analytics network. Requires Countly SDK";
    }

    override public string GetSybmol()
    {
        return "COUNTLY";
    }
}
