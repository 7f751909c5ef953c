/*
 * Records the object's starting pose in Awake and puts it back there respawnTime seconds after
 * each grabby-hand release message.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

namespace PrineVia
{
	public class TBRespawnGrabbyObject : MonoBehaviour 
	{
		//--- Class Variables ---//
		private float startTime;
		public float respawnTime = 3f;

		private Vector3 position;
		private Quaternion rotation;

		//--- UnityEvent Methods ---//
		void Awake()
		{
			position = transform.position;
			rotation = transform.rotation;
		}

		//--- Class Methods ---//
		public void OnTBGrabbyHandRelease()
		{
			// Each release queues its own Invoke, and grabbing the object again does not cancel a
			// pending one.
			Invoke("Respawn", respawnTime);
		}

		void Respawn()
		{
			GetComponent<Rigidbody>().isKinematic = true;
			GetComponent<Rigidbody>().isKinematic = false;
			transform.position = position;
			transform.rotation = rotation;
		}
	}
}
