/*
 * Supplies the FLURRY scripting define symbol and its Flurry description to the define-symbol
 * system; GetBerryLink returns null.
 */
using UnityEngine;

public class FLURRY_sdsymbol : Solsalor.GameCore.IScriptingDefineSymbol
{
    override public string GetBerryLink()
    {
        return null;
    }

    override public string GetDescription()
    {
        return "The implementation of Flurry analytics network. Requires Flurry SDK";
    }

    override public string GetSybmol()
    {
        return "FLURRY";
    }
}
