using UnityEngine;

/// <summary>
/// A material the kid can collect for crafting. No level names a kind of resource yet.
/// </summary>
public class CraftingResource : MonoBehaviour
{
	public enum Types
	{
		None
	}

	public Types type;
}
