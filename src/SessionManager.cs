/*
 * Holds the chosen slot's save data for the running session and keeps one shared instance across
 * scene loads. InitializeFromSlot must run first to fetch the slot's SaveData from SaveManager.
 * The other methods read or change that object in place, and SaveSessionData writes it back to the
 * same slot. Level updates find the scene's entry by a linear search of sceneSaveDataList and log
 * an error when it is missing; completion and treasure updates also send analytics events with
 * play times.
 */
using System.Collections.Generic;
using UnityEngine;
using PrineVia;

public class SessionManager : MonoBehaviour
{
	public static SessionManager instance;

	private bool _initialized;

	int _saveSlotID;
	SaveData _sessionSaveData;

	void Awake()
	{
		//this block makes sure there is no more than one session manager
		if( instance == null )
		{
			instance = this;
			// Keeps the object across scene loads so the loaded slot stays available.
			DontDestroyOnLoad( this );
		}
		else
		{
			Destroy( this );
			return;
		}
	}

	public void InitializeFromSlot( int slotID )
	{
		// The slot id is kept whether or not data comes back; _initialized is set only when it
		// does.
		_saveSlotID = slotID;

		_sessionSaveData = SaveManager.instance.GetSaveDataFromSlot( slotID );
		if( _sessionSaveData != null )
		{
			_initialized = true;

			Debug.Log( "Using SaveData from slot " + slotID );
		}
		
	}

	#region data access
	public SaveData GetSessionData()
	{
		return _sessionSaveData;
	}

	public int GetSlotNumber()
	{
		return _saveSlotID;
	}

	public KidType GetKidType()
	{
		return _sessionSaveData.kidType;
	}

	public void SetKidType( KidType type )
	{
		// Choosing a kid type is what marks the slot as in use.
		_sessionSaveData.slotInUse = true;
		_sessionSaveData.kidType = type;
	}

	public bool IsRightHanded()
	{
		return true;
	}

	public void SetHandedness( bool rightHanded )
	{
		_sessionSaveData.rightHanded = rightHanded;
	}

	public void SetLevelUnlocked( SceneLookup.ImaginaryFriendScene level )
	{
		bool success = false;
		// Stops at the first matching entry, so a duplicate later in the list is left unchanged.
		for( int i = 0; i < _sessionSaveData.sceneSaveDataList.Count; i++ )
		{
			if( _sessionSaveData.sceneSaveDataList[i].scene == level )
			{
				_sessionSaveData.sceneSaveDataList[i].isLocked = false;
				success = true;
				break;
			}
		}

		if( !success )
		{
			Debug.LogError( "Attempted to unlock level " + level + " but it was not found in the current session's save data!" );
		}
	}

	public void SetLevelComplete( SceneLookup.ImaginaryFriendScene level )
	{
		bool success = false;

		if( _sessionSaveData == null )
		{
			Debug.LogError( "Session save data is null while trying to set a level complete." );
			return;
		}
		if( _sessionSaveData.sceneSaveDataList == null )
		{
			Debug.LogError( "Session sceneSaveDataList is null while trying to set a level complete." );
			return;
		}

		for( int i = 0; i < _sessionSaveData.sceneSaveDataList.Count; i++ )
		{
			if( _sessionSaveData.sceneSaveDataList[i].scene == level )
			{
				//already complete, log repeat play time
				if( _sessionSaveData.sceneSaveDataList[i].isComplete )
				{
					// A replay adds the scene's time only to totalPlayTime, not to the critical
					// path total.
					_sessionSaveData.totalPlayTime += TBAnalytics.GetGameTimeSinceSceneLoad();
					TBAnalytics.SendEvent( _sessionSaveData.sceneSaveDataList[i].sceneNameToken + "_CompleteRepeat", new Dictionary<string, object>()
					{
						{"LevelTime_Raw", TBAnalytics.GetGameTimeSinceSceneLoad()},
						{"LevelTime_Semantic", TBAnalytics.GetSemanticTime(TBAnalytics.GetGameTimeSinceSceneLoad())},
					} );

				}
				else //first time playthrough, mark complete and log time
				{
					_sessionSaveData.sceneSaveDataList[i].isComplete = true;
					// A first clear adds the same time to both totals; for example, 120 s added to
					// totals of 600 makes both 720 before the event reports them.
					_sessionSaveData.criticalPathPlayTime += TBAnalytics.GetGameTimeSinceSceneLoad();
					_sessionSaveData.totalPlayTime += TBAnalytics.GetGameTimeSinceSceneLoad();
					// The event name is the scene's token plus a suffix. Treasure_FoundOnFirstPlay
					// here reports whether the treasure was already collected.
					TBAnalytics.SendEvent( _sessionSaveData.sceneSaveDataList[i].sceneNameToken + "_CompleteFirstTime", new Dictionary<string, object>()
					{
						{ "Time_Raw", TBAnalytics.GetGameTimeSinceSceneLoad() },
						{ "Time_Semantic", TBAnalytics.GetSemanticTime(TBAnalytics.GetGameTimeSinceSceneLoad()) },
						{ "CritialPathPlayTime_Semantic", TBAnalytics.GetSemanticTime(_sessionSaveData.criticalPathPlayTime) },
						{ "TotalPlayTime_Semantic", TBAnalytics.GetSemanticTime(_sessionSaveData.totalPlayTime) },
						{ "Treasure_FoundOnFirstPlay", _sessionSaveData.sceneSaveDataList[i].treasureCollected},
					} );
				}
				//set last level complete either way, as last played level now
				_sessionSaveData.lastLevelCompleted = level;

				success = true;
				break;
			}
		}

		if( !success )
		{
			Debug.LogError( "Attempted to complete " + level + " but it was not found in the current session's save data!" );
		}
	}

	public void LogTimes()
	{
		// Adds the current scene's time to the total without touching any level entry or sending
		// an event.
		_sessionSaveData.totalPlayTime += TBAnalytics.GetGameTimeSinceSceneLoad();
	}

	public void SetTreasureCollected( SceneLookup.ImaginaryFriendScene level )
	{
		bool success = false;

		if( _sessionSaveData == null )
		{
			Debug.LogError( "Session save data is null while trying to set a treasure collected." );
			return;
		}
		if( _sessionSaveData.sceneSaveDataList == null )
		{
			Debug.LogError( "Session sceneSaveDataList is null while trying to set a treasure collected." );
			return;
		}

		for( int i = 0; i < _sessionSaveData.sceneSaveDataList.Count; i++ )
		{
			if( _sessionSaveData.sceneSaveDataList[i].scene == level )
			{
				_sessionSaveData.sceneSaveDataList[i].treasureCollected = true;
				success = true;

				// Treasure_FoundOnFirstPlay is true when the level was not yet complete, meaning
				// the treasure came before the first clear.
				TBAnalytics.SendEvent( _sessionSaveData.sceneSaveDataList[i].sceneNameToken + "_TreasureFound", new Dictionary<string, object>()
				{
					{"TotalPlayTime_Semantic", TBAnalytics.GetSemanticTime(_sessionSaveData.totalPlayTime)},
					{ "Treasure_FoundOnFirstPlay", !_sessionSaveData.sceneSaveDataList[i].isComplete},
				} );

				break;
			}
		}

		if( !success )
		{
			Debug.LogError( "Attempted to set treasure collected for level " + level + " but it was not found in the current session's save data!" );
		}
	}

	public bool GetTreasureCollected( SceneLookup.ImaginaryFriendScene level )
	{
		if( _sessionSaveData == null )
		{
			Debug.LogError( "Session save data is null while trying to get a treasure collected." );
			return false;
		}
		if( _sessionSaveData.sceneSaveDataList == null )
		{
			Debug.LogError( "Session sceneSaveDataList is null while trying to get a treasure collected." );
			return false;
		}

		for( int i = 0; i < _sessionSaveData.sceneSaveDataList.Count; i++ )
		{
			if( _sessionSaveData.sceneSaveDataList[i].scene == level )
			{
				// Returns at the first match. A missing scene or null data yields false after an
				// error is logged.
				return _sessionSaveData.sceneSaveDataList[i].treasureCollected;
			}
		}
		Debug.LogError( "Attempted to get treasure collected for level " + level + " but it was not found in the current session's save data!" );
		return false;
	}

	#endregion

	#region saving
	public void SaveSessionData()
	{
		// Writes the whole session object to the slot it was loaded from.
		SaveManager.instance.Save( _saveSlotID, _sessionSaveData );
    }
	#endregion

}
