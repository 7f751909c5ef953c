/*
 * Forwards Unity's per-frame Update and LateUpdate calls to static events, so other code can get
 * per-frame calls by subscribing.
 */
using UnityEngine;

public class UpdateManager : MonoBehaviour {


	public delegate void UpdateEvent();
	public static event UpdateEvent OnUpdate;
	public static event UpdateEvent OnLateUpdate;

	Transform _TBCenter;

	void Update()
	{
		// Raising an event with no subscribers would throw, so it is checked first.
		if( OnUpdate != null )
		{
			OnUpdate();
		}
	}

	void LateUpdate()
	{
		if( OnLateUpdate != null )
		{
			OnLateUpdate();
		}
	}

}
