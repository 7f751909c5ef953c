/*
 * Keeps a static handle to the last awakened instance; Flash spawns a pooled effect at
 * flashLocation's position.
 */
using UnityEngine;

public class InstantCamera : MonoBehaviour 
{
	public static InstantCamera instance;

	[HideInInspector]
	public new Transform transform;

	public Transform flashLocation;
	
	void Awake ()
	{
		instance = this;
		transform = GetComponent<Transform> ();
	}

	public void Flash ()
	{
		PoolBoss.SpawnInPool("VFX_GrabHandle", flashLocation.position, Quaternion.identity);
	}
}
