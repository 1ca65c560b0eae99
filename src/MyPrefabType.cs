/// <summary>
/// Prefab type enum whose only member, NA, has value 0.
/// </summary>
public enum MyPrefabType
{
    NA = 0,    
}
