/// <summary>
/// Kind of kid interaction, used to pick the icon sprite shown over a KidInteractiveObject.
/// </summary>
public enum KidInteractionType
{
    Grab,
}
