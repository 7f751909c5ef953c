/// <summary>
/// Who operates an InteractiveObject: the player's hand or the kid.
/// </summary>
public enum Interactors
{
    Player,
    Kid,
}
