/*
 * Waits for a TBTrackedDeviceManager to appear and report its devices ready. It then puts a
 * TBSwapGrabbyHand and a TBPushyHand on each controller and links the two grabby hands as each
 * other's opposite hand. Start runs the setup coroutine once, and Update can run it again. Each
 * wait loop yields until end of frame, so setup takes at least one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PrineVia
{
	public class TBAddGrabbyHands : MonoBehaviour 
	{
		//--- Class Variables ---//
		private TBTrackedDeviceManager _devices;
		private Transform _leftHand;
		private Transform _rightHand;


		//--- UnityEvent Methods ---//
		void Start()
		{
			StartCoroutine(WaitForHandTransforms());
		}

		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Space))
			{
				// Space reruns setup; a controller that already has hand components gets no second set.
				StartCoroutine(WaitForHandTransforms());
			}
		}

		//--- Coroutines ---//
		IEnumerator WaitForHandTransforms()
		{
			while (_devices == null)
			{
				// FindObjectOfType returns null until a manager exists, so the loop retries every
				// frame.
				_devices = GameObject.FindObjectOfType<TBTrackedDeviceManager>();
				yield return new WaitForEndOfFrame();
			}

			while (!_devices.DevicesAreReady())
			{
				yield return new WaitForEndOfFrame();
			}

			_rightHand = _devices.GetTrackedDevice(TBTrackedDeviceType.RightController).transform;
			if (_rightHand != null && _rightHand.GetComponent<TBSwapGrabbyHand>() == null)
			{
				_rightHand.gameObject.AddComponent<TBSwapGrabbyHand>().SetHandedness(TBTrackedDeviceType.RightController);
				_rightHand.gameObject.AddComponent<TBPushyHand>().SetHandedness(TBTrackedDeviceType.RightController);
			}

			_leftHand = _devices.GetTrackedDevice(TBTrackedDeviceType.LeftController).transform;
			if (_leftHand != null)
			{
				if (_leftHand.GetComponent<TBSwapGrabbyHand>() == null)
				{
					_leftHand.gameObject.AddComponent<TBSwapGrabbyHand>().SetHandedness(TBTrackedDeviceType.LeftController);
					_leftHand.gameObject.AddComponent<TBPushyHand>().SetHandedness(TBTrackedDeviceType.LeftController);
				}
				// Linking runs even when the components were already present, so a rerun still
				// refreshes both cross-references.
				_leftHand.GetComponent<TBSwapGrabbyHand>().SetOppositeHand(_rightHand.GetComponent<TBSwapGrabbyHand>());
				_rightHand.GetComponent<TBSwapGrabbyHand>().SetOppositeHand(_leftHand.GetComponent<TBSwapGrabbyHand>());
			}

			Debug.Log("Added grabby hands!");
		}
	}
}
