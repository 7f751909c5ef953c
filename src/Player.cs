using UnityEngine;

/// <summary>
/// The player: knows which imaginary item the pointer hand holds.
/// </summary>
public class Player : MonoBehaviour
{
	public static Player instance;

	private ImaginaryItem _equippedItem;

	void Awake()
	{
		instance = this;
	}

	public void SetEquippedItem(ImaginaryItem item)
	{
		_equippedItem = item;
	}

	public ImaginaryItem GetEquippedItem()
	{
		return _equippedItem;
	}

	public bool HasEquippedItem()
	{
		return _equippedItem != null;
	}
}
