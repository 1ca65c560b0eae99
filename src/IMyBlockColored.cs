/// <summary>
/// Contract for blocks exposing a readable and writable ItemColor property.
/// </summary>
public interface IMyBlockColored
{
    ItemColor color { get; set; }
}
