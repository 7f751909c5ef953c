/// <summary>
/// Local axis of an object, turned into a direction by GetAxisDirection in the chosen Space.
/// </summary>
public enum Axis
{
    X,
    Y,
    Z,
}
