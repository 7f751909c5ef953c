/*
 * Turns the inspector arrays into static lookup tables from interaction types and item types to
 * sprites, and exposes them together with a base sprite and an icon prefab through static getters.
 * The dictionaries are built only by the first Awake that finds them null, while the base sprite
 * and prefab are overwritten by every Awake. The getters depend on Awake having run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractionIconManager : PresetManager
{
    [System.Serializable]
    public struct InteractionSpriteSet
    {
        public KidInteractionType interactionType;
        public Sprite sprite;
    }

    [System.Serializable]
    public struct ItemSpriteSet
    {
        public Item.Types itemType;
        public Sprite sprite;
    }

    public InteractionSpriteSet[] interactionSets;
    public ItemSpriteSet[] itemSets;
    public InteractionIcon interactionIconPrefab;
    public Sprite baseSprite;

    /// <summary>
    /// Static, so the tables outlive this component and are shared by every caller of the getters.
    /// </summary>
    private static Dictionary<KidInteractionType, Sprite> interactionIcons;
    private static Dictionary<Item.Types, Sprite> itemIcons;
    private static Sprite _baseSprite;
    /// <summary>
    /// Shared out target for both lookups; it holds whatever the last TryGetValue wrote.
    /// </summary>
    private static Sprite _returnSprite;
    private static InteractionIcon _interactionIconPrefab;

    private void Awake() 
    {
        if (interactionIcons == null) 
        {
            interactionIcons = new Dictionary<KidInteractionType, Sprite>();

            for (int i=0; i<interactionSets.Length; i++) 
            {
                // Dictionary.Add throws on a duplicate key, so each interaction type may appear
                // only once in interactionSets.
                interactionIcons.Add(interactionSets[i].interactionType, interactionSets[i].sprite);
            }
        }

        if (itemIcons == null) {
            itemIcons = new Dictionary<Item.Types, Sprite>();

            for (int i=0; i<itemSets.Length; i++) {
                // The same duplicate rule applies to item types in itemSets.
                itemIcons.Add(itemSets[i].itemType, itemSets[i].sprite);
            }
        }

        _baseSprite = baseSprite;
        _interactionIconPrefab = interactionIconPrefab;
    }

    public static Sprite GetInteractionIcon(KidInteractionType type) 
    {
        if (interactionIcons.TryGetValue(type, out _returnSprite)) 
        {
            return _returnSprite;
        } 

        // Falls back to the Grab icon; if Grab is missing too, TryGetValue has set the out value
        // to null, which is returned.
        if (interactionIcons.TryGetValue(KidInteractionType.Grab, out _returnSprite)) 
        {
            return _returnSprite;
        }
        return _returnSprite;
    }

    public static Sprite GetItemIcon(Item.Types type) {
        if (itemIcons.TryGetValue(type, out _returnSprite)) {
            return _returnSprite;
        }

        // Falls back to the Key icon, returning null when that is missing as well.
        if (itemIcons.TryGetValue(Item.Types.Key, out _returnSprite)) {
            return _returnSprite;
        }

        return _returnSprite;
    }

    public static Sprite GetBaseSprite() 
    {
        return _baseSprite;
    }

    public static InteractionIcon GetIconPrefab() 
    {
        return _interactionIconPrefab;
    }

}
