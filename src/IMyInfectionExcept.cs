/// <summary>
/// Content that spreading pieces (ice, cloud, dirt, glass) do not spread onto.
/// </summary>
public interface IMyInfectionExcept
{
}
