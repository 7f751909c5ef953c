/// <summary>
/// Older name of the level lookup, kept for the "no level set" test against LevelDefinitions.levelID.
/// </summary>
public static class ImaginaryFriendLevels
{
    public const SceneLookup.ImaginaryFriendScene None = SceneLookup.ImaginaryFriendScene.None;
}
