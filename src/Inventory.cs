using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only the last Inventory to wake is kept as instance.
/// </summary>
public class Inventory : MonoBehaviour 
{
	public static Inventory instance;

	/// <summary>
	/// An item's slot index is its position in this list.
	/// </summary>
	private List<Item> _items = new List<Item>();
	private List<CraftingResource> _craftingResources = new List<CraftingResource>();

	void Awake ()
	{
		instance = this;
	}

	/// <summary>
	/// Duplicates are ignored by reference, and only new items reach the HUD.
	/// </summary>
	public void AddItem (Item item)
	{
		//If our item list already contains this, cancel out of the method without executing any more code.
		if(_items.Contains(item)){return;}
		//If it doesn't, add it.
		_items.Add(item);
		//Display the item in a slot on the HUD.
		InventoryUI.instance.AddItemToSlot(item, _items.IndexOf(item));
	}

	/// <summary>
	/// Resources get no HUD slot, unlike items.
	/// </summary>
	public void AddCraftingResource (CraftingResource resource)
	{
		//If our item list already contains this, cancel out of the method without executing any more code.
		if(_craftingResources.Contains(resource)){return;}
		//If it doesn't, add it.
		_craftingResources.Add(resource);
	}
	
	//Check for existence.
	public bool HasItemOfType (Item.Types type)
	{
		//Iterate throughout the list.
		for(int i = 0; i < _items.Count; i++){
			//Check if the type is equal to the item's type.
			if(type == _items[i].type){
				//If so, return true.
				return true;
			}
		}
		//Else, return no such item.
		return false;
	}

	public bool HasCraftingResourceOfType (CraftingResource.Types type)
	{
		//Iterate throughout the list.
		for(int i = 0; i < _craftingResources.Count; i++){
			//Check if the type is equal to the resource's type.
			if(type == _craftingResources[i].type){
				//If so, return true.
				return true;
			}
		}
		//Else, return no such resource.
		return false;
	}
}
