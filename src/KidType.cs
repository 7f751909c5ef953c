/// <summary>
/// The kid the player picked for a save slot; stored in SaveData.
/// </summary>
public enum KidType
{
    Boy,
    Girl
}
