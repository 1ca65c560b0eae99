/// <summary>
/// A block that stops piercing hits from passing through it.
/// </summary>
public interface IMyDonPercingBlock
{
}
