/// <summary>
/// Plane a mover is dragged on: Lateral is the horizontal plane, Vertical a plane facing the player.
/// </summary>
public enum InteractionPlane
{
    Lateral,
    Vertical,
}
