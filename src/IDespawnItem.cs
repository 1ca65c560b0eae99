/// <summary>
/// Contract for anything that can be despawned through one parameterless call.
/// </summary>
public interface IDespawnItem
{
   void Despawn();
}
