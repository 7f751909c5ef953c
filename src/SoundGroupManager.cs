/*
 * Loads sound group prefabs so that each scene creates only the sounds it needs. On the first
 * instance's Awake and on every scene-manager OnEnterNewScene event, it loads the kid's sounds and
 * the shared interaction sounds once, then the sounds for the current level's environment. NPC,
 * item and imaginary-item sounds are added on request. Each kind is tracked by a flag or by a list
 * of types already loaded, so no group is created twice for the same key.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using PrineVia;

//Central place to be able to accept preloading sound groups in, to clear user
//memory between scenes
public class SoundGroupManager : PresetManager
{
	public static SoundGroupManager instance;

	[Header( "Global kid sounds" )]
	public DynamicSoundGroupCreator footstepSounds;

	[Header( "Global interaction sounds" )]
	//all instantiated during LoadGlobalInteractionSounds, since they're always available
	public DynamicSoundGroupCreator reticleSounds;
	public DynamicSoundGroupCreator genericFoleySounds;
	public DynamicSoundGroupCreator uiSounds;

	[Header( "Environment Sounds" )]
	public List<EnvironmentSoundGroup> environmentSoundGroups;
	/// <summary>
	/// Environment types already created. This list and the other three are built in
	/// OnEnterNewScene.
	/// </summary>
	List<EnvironmentType> _loadedEnvironmentGroups;

	[Header( "NPC Sounds" )]
	[Tooltip( "Groups loaded for specific NPCs, such as enemies." )]
	public List<NPCSoundGroup> npcGroups;
	List<NPCType> _loadedNPCGroups;

	[Header( "Item Sounds" )]
	[Tooltip( "Groups loaded for specific items" )]
	public List<ItemSoundGroup> itemGroups;
	List<Item.Types> _loadedItemGroups;

	[Header( "Imaginary Item Sounds" )]
	[Tooltip( "Groups loaded for specific items" )]
	public List<ImaginaryItemSoundGroup> imaginaryItemGroups;
	List<ImaginaryItem.Type> _loadedImaginaryItemGroups;

	DynamicSoundGroupCreator _kidSounds;
	
	//flags for dynamically loaded groups
	bool _loadedSessionSounds;
	bool _loadedKidSounds;
	bool _loadedInteractionSounds;

	void Awake()
	{
		if( instance == null )
		{
			instance = this;
		}
		else
		{
			// A second instance does no loading here.
			return;
		}

		OnEnterNewScene();
	}

	void OnEnable()
	{
		// On each scene entry, whatever is still missing gets loaded.
		TBManagers.instance.SceneManager.OnEnterNewScene += OnEnterNewScene;
	}

	void OnDisable()
	{
		TBManagers.instance.SceneManager.OnEnterNewScene -= OnEnterNewScene;
	}

	void OnEnterNewScene()
	{
#region load kid sounds
		if( !_loadedKidSounds )
		{
			LoadKidSounds();
		}
	#endregion

	#region load interaction sounds
	if( !_loadedInteractionSounds )
	{
		LoadGlobalInteractionSounds();
	}
	#endregion

	// Lists are created once and then kept, so types loaded in earlier scenes are not loaded
	// again.
	if( _loadedEnvironmentGroups == null )
	{
		_loadedEnvironmentGroups = new List<EnvironmentType>();
	}
	if( _loadedNPCGroups == null )
	{
		_loadedNPCGroups = new List<NPCType>();
	}
	if( _loadedItemGroups == null )
	{
		_loadedItemGroups = new List<Item.Types>();
	}
	if( _loadedImaginaryItemGroups == null )
	{
		_loadedImaginaryItemGroups = new List<ImaginaryItem.Type>();
	}

		LoadLevelSounds();
	}

	#region loading individual sound groups
	void LoadKidSounds()
	{
		// Without a Kid in the scene nothing loads and the flag stays false, so the next scene
		// tries again.
		if( FindObjectOfType<Kid>() == null )
		{
			return;
		}

		// Reads the kid type from the session, so SessionManager must hold save data by this
		// point.
		switch( SessionManager.instance.GetKidType() )
		{
			case KidType.Boy:
			_kidSounds = Instantiate( Resources.Load( "KidSounds/CommonSounds-Boy" ) as GameObject ).GetComponent<DynamicSoundGroupCreator>();
			break;

			case KidType.Girl:
			_kidSounds = Instantiate( Resources.Load( "KidSounds/CommonSounds-Girl" ) as GameObject ).GetComponent<DynamicSoundGroupCreator>();
			break;
		}
		// Set after the switch, so a kid type matching neither case also counts as loaded.
		_loadedKidSounds = true;
	}

	void LoadLevelSounds()
	{
		//check for level sounds
		LevelDefinitions level = FindObjectOfType<LevelDefinitions>();
		if( level == null )
		{
			return;
		}

		//load environment sounds
		if( !_loadedEnvironmentGroups.Contains( level.environmentType ) )
		{
			// Only the first entry for the level's environment is used, and every prefab in its
			// list is created.
			for( int i = 0; i < environmentSoundGroups.Count; i++ )
			{
				if( environmentSoundGroups[i].environment == level.environmentType )
				{
					for( int j = 0; j < environmentSoundGroups[i].soundGroups.Count; j++ )
					{
						Instantiate( environmentSoundGroups[i].soundGroups[j] );
					}
					_loadedEnvironmentGroups.Add( level.environmentType );
					break;
				}
			}
		}

	}

	public void AddNPCGroups( NPCType npc)
	{
		if( _loadedNPCGroups.Contains( npc ) )
		{
			return;
		}

		// If no entry matches, the type is not recorded, so later calls search again.
		for( int i = 0; i < npcGroups.Count; i++ )
		{
			if( npcGroups[i].npc == npc )
			{
				Instantiate( npcGroups[i].group );
				_loadedNPCGroups.Add( npc );
				break;
			}
		}
	}

	public void AddItemGroups( Item.Types itemType )
	{
		if( _loadedItemGroups.Contains( itemType ) )
		{
			return;
		}

		for( int i = 0; i < itemGroups.Count; i++ )
		{
			if( itemGroups[i].item == itemType )
			{
				Instantiate( itemGroups[i].group );
				_loadedItemGroups.Add( itemType );
				break;
			}
		}
	}

	public void AddImaginaryItemGroups( ImaginaryItem.Type itemType )
	{
		if( _loadedImaginaryItemGroups.Contains( itemType ) )
		{
			return;
		}

		for( int i = 0; i < imaginaryItemGroups.Count; i++ )
		{
			if( imaginaryItemGroups[i].imaginaryItem == itemType )
			{
				Instantiate( imaginaryItemGroups[i].group );
				_loadedImaginaryItemGroups.Add( itemType );
				break;
			}
		}
	}

	void LoadGlobalInteractionSounds()
	{
		// In the menu scene nothing loads and the flag stays false, so the first non-menu scene
		// loads these four groups.
		if( !GameManagers.instance.IsMenuScene() )
		{
			Instantiate( footstepSounds );
			Instantiate( reticleSounds );
			Instantiate( genericFoleySounds );
			Instantiate( uiSounds );
			_loadedInteractionSounds = true;
		}
	}
	#endregion

	#region serializable classes
/// <summary>
/// Inspector pairs that map a key to the group prefab to create for it.
/// </summary>
[System.Serializable]
public class NPCSoundGroup
{
	public NPCType npc;
	public DynamicSoundGroupCreator group;
}

	[System.Serializable]
	public class ItemSoundGroup
	{
		public Item.Types item;
		public DynamicSoundGroupCreator group;
	}

	[System.Serializable]
	public class ImaginaryItemSoundGroup
	{
		public ImaginaryItem.Type imaginaryItem;
		public DynamicSoundGroupCreator group;
	}

	[System.Serializable]
	public class EnvironmentSoundGroup
	{
		public EnvironmentType environment;
		public List<DynamicSoundGroupCreator> soundGroups;
	}
	#endregion
}
