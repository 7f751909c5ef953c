/// <summary>
/// The art set of a level; picks handle meshes, pooling groups and environment sounds.
/// </summary>
public enum EnvironmentType
{
    Forest,
    Junkyard,
    Cave
}
