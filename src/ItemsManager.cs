using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static registry of items. Items destroyed with their scene are dropped when the next one
/// registers.
/// </summary>
public class ItemsManager : MonoBehaviour
{
    private static List<Item> _Items = new List<Item>();

    /// <summary>
    /// Returns the first registered item of the type, or null.
    /// </summary>
    public static Item GetItemOfType(Item.Types itemType) 
    {
        for (int i=0; i<_Items.Count; i++) 
        {
            if (_Items[i].type == itemType) 
            {
                return _Items[i];
            }
        }
        return null;
    }

    public static void RegisterItem(Item item) 
    {
        _Items.RemoveAll(i => i == null);
        _Items.Add(item);
    }

}
