/// <summary>
/// Item identifiers with explicit values in separate ranges, 0–3, 10–14 and 100–111, so each number
/// stays fixed regardless of member order.
/// </summary>
public enum ItemID
{
    coin = 0,
    life = 1,
    lifeslot = 2,
    noads = 3,
    extramoves = 10,
    paint = 11,
    surprise =12,
    pearl = 13,
    spin = 14,
    glove = 100,
    firework = 101,
    tornado = 102,
    invitefriendrewardcount = 103,
    rcollectstar = 104,
    rewardFBlogin = 105,
    FirstGiftFromFakeUser = 106,
    diamond = 107,
    hboombooster = 108,
    vboombooster = 109,
    totalboombooster = 110,
    ulifeminute = 111,
}
