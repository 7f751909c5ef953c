/*
 * Keeps one PoolBoss alive across scenes and adds pooling groups to it on request, loading each
 * TBPoolingGroup at most once. Global groups load on the first scene entry that is not a menu.
 * Environment, NPC, item and imaginary item groups are added when callers such as
 * ImaginaryItemsManager ask for them. Per-key lists skip repeat requests for a key, and
 * _loadedGroups skips a group shared by several keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrineVia;

public class PoolingManager : PresetManager
{
    public static PoolingManager instance;

    [HeaderAttribute("Global Settings")]
    [Tooltip("Pooling groups that are required in every scene.")]
    public List<TBPoolingGroup> globalPoolingGroups;

    [HeaderAttribute("Scene Settings")]
    [Tooltip("Groups loaded for particular environments.")]
    public List<EnvironmentGroups> environmentGroups;
    [Tooltip("Groups loaded for specific NPCs, such as enemies.")]
    public List<NPCGroups> npcGroups;
    [Tooltip("Groups loaded for specific Items.")]
    public List<ItemGroups> itemGroups;
    [Tooltip("Groups loaded for specific Imaginary Items.")]
    public List<ImaginaryItemGroup> imaginaryItemGroups = new List<ImaginaryItemGroup>();

    /// <summary>
    /// Created in Awake and kept through scene loads; AddGroupToPool goes through PoolBoss.Instance
    /// rather than this field.
    /// </summary>
    private PoolBoss _poolBoss;
    private List<TBPoolingGroup> _loadedGroups;
    private List<NPCType> _loadedNPCGroups;
    private List<Item.Types> _loadedItemGroups;
    private List<ImaginaryItem.Type> _loadedImaginaryItemGroups = new List<ImaginaryItem.Type>();
    /// <summary>
    /// Stays false while only menu scenes are entered, so the global groups are retried at each new
    /// scene until a non-menu scene loads them.
    /// </summary>
    private bool _loadedGlobalPoolingGroups;

    [Serializable]
    public class EnvironmentGroups 
    {
        public EnvironmentType environment;
        public List<TBPoolingGroup> groups;
    }

    [Serializable]
    public class NPCGroups 
    {
        public NPCType npc;
        public TBPoolingGroup group;
    }

    [Serializable]
    public class ItemGroups 
    {
        public Item.Types item;
        public TBPoolingGroup group;
    }

    [Serializable]
    public struct ImaginaryItemGroup 
    {
        public ImaginaryItem.Type item;
        public TBPoolingGroup group;
    }

    private void Awake()
    {
        instance = this;

        // A bare new GameObject hosts the PoolBoss so that it can be marked DontDestroyOnLoad on
        // its own.
        _poolBoss = new GameObject().AddComponent<PoolBoss>();
        DontDestroyOnLoad(_poolBoss.gameObject);
        _loadedGroups = new List<TBPoolingGroup>();
        // Awake handles the current scene directly; later scenes arrive through the event
        // subscribed in OnEnable.
        OnEnterNewScene();
    }

    private void OnEnable()
    {
        // The handler is removed again in OnDisable so that the scene manager stops calling into a
        // disabled or destroyed instance.
        TBManagers.instance.SceneManager.OnEnterNewScene += OnEnterNewScene;
    }

    private void OnDisable()
    {
        TBManagers.instance.SceneManager.OnEnterNewScene -= OnEnterNewScene;
    }

    private void OnEnterNewScene()
    {
        if (!_loadedGlobalPoolingGroups)
        {
            LoadGlobalPoolingGroups();
        }

        // Created lazily and never cleared, so a key loaded in one scene stays marked as loaded in
        // later scenes.
        if (_loadedNPCGroups == null)
        {
            _loadedNPCGroups = new List<NPCType>();
        }

        if (_loadedItemGroups == null)
        {
            _loadedItemGroups = new List<Item.Types>();
        }
    }

    public void AddGroupToPool(TBPoolingGroup group)
    {
        // Repeat calls for the same group return here without touching PoolBoss.
        if (_loadedGroups.Contains(group)) { return; }
        PoolBoss.Instance.AddPoolingGroup(group.poolItems);
        _loadedGroups.Add(group);
    }

    public void AddEnvironmentGroup(EnvironmentType environment)
    {

        // Only the first entry for the environment is used. No per-environment list is kept, so
        // repeat calls rely on the guard in AddGroupToPool.
        for (int i=0; i<environmentGroups.Count; i++) {
            if (environmentGroups[i].environment == environment) {
                for (int j=0; j<environmentGroups[i].groups.Count; j++) {
                    AddGroupToPool(environmentGroups[i].groups[j]);
                }
                break;
            }
        }
    }

    public void AddNPCGroups(NPCType npc)
    {
        // An NPC with no matching entry is never recorded, so every call for it scans npcGroups
        // again.
        if (_loadedNPCGroups.Contains(npc)) { return; }
        for (int i=0; i<npcGroups.Count; i++) {
            if (npcGroups[i].npc == npc) {
                AddGroupToPool(npcGroups[i].group);
                // The key is marked loaded only after its group has been added.
                _loadedNPCGroups.Add(npc);
                break;
            }
        }
    }

    public void AddItemGroups(Item.Types itemType) {
        if (_loadedItemGroups.Contains(itemType)) { return; }
        for (int i=0; i<itemGroups.Count; i++) {
            if (itemGroups[i].item == itemType) {
                AddGroupToPool(itemGroups[i].group);
                _loadedItemGroups.Add(itemType);
                break;
            }
        }
    }

    /// <summary>
    /// Same pattern as NPCs and items, but this list is created at declaration rather than in
    /// OnEnterNewScene.
    /// </summary>
    public void AddImaginaryItemGroups(ImaginaryItem.Type itemType) {
        if (_loadedImaginaryItemGroups.Contains(itemType)) { return; }
        for (int i=0; i<imaginaryItemGroups.Count; i++) {
            if (imaginaryItemGroups[i].item == itemType) {
                AddGroupToPool(imaginaryItemGroups[i].group);
                _loadedImaginaryItemGroups.Add(itemType);
                break;
            }
        }
    }

    private void LoadGlobalPoolingGroups()
    {
        // Menu scenes skip the global groups and leave the loaded flag false.
        if (GameManagers.instance.IsMenuScene()) { return; }
        for (int i = 0; i < globalPoolingGroups.Count; i++)
        {
            AddGroupToPool(globalPoolingGroups[i]);
        }

        _loadedGlobalPoolingGroups = true;
    }
}
