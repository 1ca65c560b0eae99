/// <summary>
/// Integer rank for each kind of reacting board element, spanning int.MinValue (IngredientHolder)
/// to int.MaxValue (MatchReactor); several names share a value, such as GrayRocketChip and Ice at
/// 1, or CloudCreator and ChangeContentWizard at 100, so those compare equal and tie in any
/// ordering by value.
/// </summary>
public enum ReactionOrderList
{
    FloodGoal = 0,
    GrayRocketChip = 1,
    Ice = 1,
    IngredientHolder = int.MinValue,
    RocketChip = int.MinValue + 1,
    LavaChip = int.MinValue + 2,
    MovingSlot = int.MaxValue - 1,
    ComboPower = 999,
    BigChangeContentWizard = 80,
    BigDirtCreator = 81,
    BigNearReactionBlock = 120,
    ColorChangeBucket = 99,
    ChangeContentWizard = 100,
    CloudCreator = 100,
    DirtCreator = 101,
    EggNearReactionBlock = 110,
    GlassCreator = 111,
    Healer = -9999,
    IceCreator = 101,
    NearReactionBlock = 111,
    PainterBlock = 10,
    UFO = 11,
    Cloud = 10000,
    DestroyBlockWall = -999999,
    IngredientDestroyHolder = -100,
    SlotActiveModifier = 10001,
    Water = -50,
    Dynamite = 200,
    River = 201,
    CrossGrayBombChangeDirection = 202,
    MatchReactor = int.MaxValue // Always after everything
}
