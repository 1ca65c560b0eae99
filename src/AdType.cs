/// <summary>
/// Bit flags for ad kinds; Regular | Banner combines to 5.
/// </summary>
[System.Flags]
public enum AdType
{
    Regular = 1 << 0,
    Rewarded = 1 << 1,
    Banner = 1 << 2,
}
