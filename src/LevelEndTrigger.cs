/*
 * Ends the level the first time the kid enters the zone. It records and saves completion, takes
 * away player control, walks the kid to exitPoint and starts the change to the world map scene.
 */
using UnityEngine;

using PrineVia;

public class LevelEndTrigger : MonoBehaviour {
	
	[Tooltip("The point that the kid runs to when they come from the other side of the zone.")]
	public Transform exitPoint;
	
	private bool _triggered;
	
	void OnTriggerEnter (Collider collider) {
		
		// Stops a second entry from repeating the save and the scene change.
		if (_triggered) 
			return;
		
		if (collider.gameObject == Kid.instance.gameObject) {
			_triggered = true;
			MarkLevelComplete();
			
			PlayerInput.instance.SetHasControl(false);
			
			Kid.instance.Controller.SetDestinationTransform(exitPoint, false, 0.2f);
			
			TBManagers.instance.SceneManager.ChangeScene(SceneLookup.GetSceneFilename(SceneLookup.ImaginaryFriendScene.WorldMap), 1.5f, false, false);
		}
	}
	
	private void MarkLevelComplete()
	{
		// A level ID of None can't be recorded, so this branch only logs; the session is still
		// saved below.
		if (LevelDefinitions.instance.levelID == ImaginaryFriendLevels.None)
		{
			Debug.LogError("Level was completed, but the name of the level isn't set in the scene's LevelDefinitions. This means the level will not be marked as complete in SaveData!");
		}
		else
			SessionManager.instance.SetLevelComplete(LevelDefinitions.instance.levelID);
		
		SessionManager.instance.SaveSessionData();
	}
	
	void OnDrawGizmos () {
		Gizmos.matrix = transform.localToWorldMatrix;
		
		BoxCollider collider = GetComponent<BoxCollider>();
		
		Gizmos.color = new Color(1,0,0,0.5f);
		Gizmos.DrawCube(collider.center, collider.size);
	}
}
