using UnityEngine;

/// <summary>
/// The inventory's HUD: one icon slot per item, in the order the items were added.
/// </summary>
public class InventoryUI : MonoBehaviour
{
	public static InventoryUI instance;

	public SpriteRenderer[] slots;

	void Awake()
	{
		instance = this;
	}

	public void AddItemToSlot(Item item, int slot)
	{
		slots[slot].sprite = InteractionIconManager.GetItemIcon(item.type);
		slots[slot].gameObject.SetActive(true);
	}
}
