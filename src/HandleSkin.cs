/// <summary>
/// Look of a handle; InteractiveObjectManager picks the mesh for it by environment. None means unset.
/// </summary>
public enum HandleSkin
{
    None,
    Wood,
    Stone,
    Metal,
    Minecart,
    Crane,
    Dark,
    Brown,
    Purple,
}
