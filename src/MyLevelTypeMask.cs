/*
 * Maps a level's rule type to one of four names and shows the matching rule objects. OnEnable
 * hides all four groups, then activates the first one that CheckLevelType matches for
 * LevelDesign.selected, testing chain, click, swap, then swap-fire. The static helpers are shared
 * with MyLevelSelectedPopupBG. GetLevelType reduces a level or an enum value to a name and
 * defaults to MatchThreeSwap. CheckLevelType compares levelRulType and, when a type asset exists,
 * that asset's name.
 */
using UnityEngine;

public class MyLevelTypeMask : MonoBehaviour {
    [SerializeField] GameObject[] chainRule;
    [SerializeField] GameObject[] clickRule;
    [SerializeField] GameObject[] swapRule;
    [SerializeField] GameObject[] swpaFire;

    public const string MatchThreeSwap = "MatchThreeSwap";
    public const string MatchChain = "MatchChain";
    public const string MatchClick = "MatchClick";
    public const string MatchThreeSwapFire = "MatchThreeSwapFire";

    void OnEnable () {
        SetActiveGo(false, chainRule);
        SetActiveGo(false, clickRule);
        SetActiveGo(false, swapRule);
        SetActiveGo(false, swpaFire);

        LevelDesign ldesign = LevelDesign.selected;
        if (CheckLevelType(ldesign, MyLevelType.MatchChain)) {
            SetActiveGo(true, chainRule);
        }else if (CheckLevelType(ldesign, MyLevelType.MatchClick)) {
            SetActiveGo(true, clickRule);
        }else if (CheckLevelType(ldesign, MyLevelType.MatchThreeSwap)) {
            SetActiveGo(true, swapRule);
        }else if (CheckLevelType(ldesign, MyLevelType.MatchThreeSwapFire)) {
            SetActiveGo(true, swpaFire);
        }
    }

    /// <summary>
    /// Sets every object in the given array to the same active state.
    /// </summary>
    void SetActiveGo(bool isActive, GameObject[] targets) {
        for (int i = 0; i < targets.Length; ++i){
            targets[i].SetActive(isActive);
        }
    }

    /// <summary>
    /// Holds the last name GetLevelType looked up; it is shared across calls but read only inside
    /// that method.
    /// </summary>
    static string leveltype = "";

    public static string GetLevelType(LevelDesign ldesign) {
        // A type asset, when present, takes priority over levelRulType. Any name other than the
        // three checked below falls back to MatchThreeSwap.
        if(ldesign.type) {
            leveltype = ldesign.type.name;
        }
        else {
            leveltype = ldesign.levelRulType;
        }

        if (string.Equals(leveltype, MatchThreeSwapFire)) {
            return MatchThreeSwapFire;
        }
        else if (string.Equals(leveltype, MatchChain)) {
            return MatchChain;
        }
        else if (string.Equals(leveltype, MatchClick)) {
            return MatchClick;
        }
        return MatchThreeSwap;
    }

    /// <summary>
    /// Any enum value not listed falls back to MatchThreeSwap.
    /// </summary>
    public static string GetLevelType(MyLevelType levelType) {
        switch(levelType) {
            case MyLevelType.MatchThreeSwap: return MatchThreeSwap;
            case MyLevelType.MatchChain: return MatchChain;
            case MyLevelType.MatchClick: return MatchClick;
            case MyLevelType.MatchThreeSwapFire: return MatchThreeSwapFire;
        }
        return MatchThreeSwap;
    }

    /// <summary>
    /// True if either levelRulType or the type asset's name equals the wanted name. So a level
    /// whose two fields differ can match two types, and the order of the caller's checks then
    /// decides. For example, levelRulType MatchChain with an asset named MatchClick passes both
    /// checks.
    /// </summary>
    public static bool CheckLevelType(LevelDesign ldesing, MyLevelType checkType) {
        switch (checkType) {
            case MyLevelType.MatchThreeSwap:
                return MatchThreeSwap == ldesing.levelRulType || ((ldesing.type) && MatchThreeSwap == ldesing.type.name);
            case MyLevelType.MatchChain:
                return MatchChain == ldesing.levelRulType || ((ldesing.type) && MatchChain == ldesing.type.name);
            case MyLevelType.MatchClick:
                return MatchClick == ldesing.levelRulType || ((ldesing.type) && MatchClick == ldesing.type.name);
            case MyLevelType.MatchThreeSwapFire:
                return MatchThreeSwapFire == ldesing.levelRulType || ((ldesing.type) && MatchThreeSwapFire == ldesing.type.name);
        }

        // Enum values outside the four cases are checked as MatchThreeSwap.
        return MatchThreeSwap == ldesing.levelRulType || ((ldesing.type) && MatchThreeSwap == ldesing.type.name);
    }
}
