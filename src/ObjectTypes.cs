/// <summary>
/// Kinds of object the reticle can hover.
/// </summary>
public enum ObjectTypes
{
	None,
	Ground,
	InteractiveObject,
	Item,
	Kid
}
