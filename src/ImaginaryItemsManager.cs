/*
 * Creates one hidden instance of each imaginary item type found on the scene's
 * KidImaginaryItemLocation objects, then moves those instances onto and off the player's hand.
 * Awake gathers the locations, and Start instantiates a prefab per type from imaginaryItemDefs
 * under this transform and asks PoolingManager to load that type's pooling groups. The equip and
 * unequip calls then look up the spawned instance by type and toggle the hand renderer.
 * _spawnedItemTypes is combined with bitwise operators, so a type shared by several locations is
 * instantiated once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImaginaryItemsManager : PresetManager
{
    [System.Serializable]
    public struct ImaginaryItemDef
    {
        public ImaginaryItem prefab;
        public ImaginaryItem.Type itemType;
    }

    public static ImaginaryItemsManager instance;
    /// <summary>
    /// Filled in Awake and used as the parent both for spawned items and for items returned from
    /// the hand.
    /// </summary>
    [HideInInspector]
    public Transform transform;

    public ImaginaryItemDef[] imaginaryItemDefs;

    private KidImaginaryItemLocation[] _itemLocations;
    /// <summary>
    /// Union of the type bits already handled; a location is skipped when all of its type's bits
    /// are already set here.
    /// </summary>
    private ImaginaryItem.Type _spawnedItemTypes;
    private List<ImaginaryItem> _items = new List<ImaginaryItem>();
    /// <summary>
    /// Holds the item from the latest equip or unequip lookup; the two methods overwrite it.
    /// </summary>
    private ImaginaryItem _imaginaryItem;

    private void Awake()
    {
        instance = this;
        transform = GetComponent<Transform>();

        _itemLocations = FindObjectsOfType<KidImaginaryItemLocation>();
    }

    private void Start() 
    {
        SpawnItemPrefabs();
    }

    /// <summary>
    /// Returns the first spawned instance whose type matches, or null when no location in the scene
    /// asked for that type.
    /// </summary>
    private ImaginaryItem GetItemByType(ImaginaryItem.Type type) 
    {
        for (int i=0; i<_items.Count; i++) 
        {
            if (_items[i].itemType == type) 
            {
                return _items[i];
            }
        }
        return null;
    }

    public ImaginaryItem EquipItemToPlayerHand(ImaginaryItem.Type itemType) 
    {
        // Hides the hand so only the item shows; unequip turns the hand renderer back on.
        PlayerHand.instance.ToggleRenderer(false);

        _imaginaryItem = GetItemByType(itemType);
        // The parent of the hand transform is passed as the anchor for the item's local offsets.
        _imaginaryItem.ApplyLocalOffsets(PlayerHand.instance.GetHandTransform().parent);
        _imaginaryItem.Activate();

        return _imaginaryItem;
    }

    public void UnequipItemFromPlayerHand(ImaginaryItem.Type itemType) 
    {
        PlayerHand.instance.ToggleRenderer(true);

        _imaginaryItem = GetItemByType(itemType);
        _imaginaryItem.Deactivate();
        // Returns the item under this manager and resets its scale to one, so the next equip
        // starts from the same state.
        _imaginaryItem.transform.MakeZeroedChildOf(transform);
        _imaginaryItem.transform.localScale = Vector3.one;
    }

    private void SpawnItemPrefabs() {
        if (_itemLocations.Length > 0) {
            for (int i=0; i<_itemLocations.Length; i++) {
                // Example: with A|B already recorded, a location of type B gives (A|B)&B == B and
                // is skipped, while a location of type C is spawned.
                if ((_spawnedItemTypes & _itemLocations[i].itemType) != _itemLocations[i].itemType) {
                    // The type is recorded before the prefab check, so a type with no definition
                    // logs its error once rather than once per location.
                    _spawnedItemTypes |= _itemLocations[i].itemType;

                    var prefab = GetItemPrefabByType(_itemLocations[i].itemType);
                    // Spawned at the origin under this transform; item stays null when no
                    // definition names the type.
                    var item = prefab != null ? Instantiate(prefab, Vector3.zero, Quaternion.identity, transform) : null;
                    if (item != null) {
                        PoolingManager.instance.AddImaginaryItemGroups(_itemLocations[i].itemType);

                        _items.Add(item);
                        // The instance is kept inactive until it is needed.
                        item.gameObject.SetActive(false);
                    } else {
                        Debug.LogError("There is no Imaginary Item definition for type " + _itemLocations[i].itemType + " set up in ImaginaryItemsManager.", gameObject);
                    }
                    
                }
            }
        }
    }

    /// <summary>
    /// Linear scan where the first matching definition wins; later duplicates are never reached.
    /// </summary>
    private ImaginaryItem GetItemPrefabByType(ImaginaryItem.Type type) {
        for (int i=0; i<imaginaryItemDefs.Length; i++) {
            if (imaginaryItemDefs[i].itemType == type) {
                return imaginaryItemDefs[i].prefab;
            }
        }
        return null;
    }

}
