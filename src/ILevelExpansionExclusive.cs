/// <summary>
/// Lets an implementer decide, per ILevelExtension, whether that extension is exclusive.
/// </summary>
public interface ILevelExpansionExclusive
{
    bool IsExclusiveExtension(ILevelExtension extension);
}
