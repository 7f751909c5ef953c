using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Presses the UI object that the pointer controller points at: TapEvent presses it and
/// ReleaseEvent releases it, clicking it when the pointer is still on it.
/// </summary>
public class VRUIInput : MonoBehaviour
{
	public static VRUIInput instance;

	public float raycastDistance = 50f;

	private PointerEventData _pointerData;
	private GameObject _pressed;

	private void Awake()
	{
		instance = this;
	}

	private GameObject GetPointedObject()
	{
		RaycastHit hit;
		if (Physics.Raycast(PlayerInput.instance.transform.position, PlayerInput.instance.transform.forward, out hit, raycastDistance))
		{
			return hit.collider.gameObject;
		}
		return null;
	}

	public void TapEvent()
	{
		_pointerData = new PointerEventData(EventSystem.current);
		GameObject pointed = GetPointedObject();
		_pressed = ExecuteEvents.ExecuteHierarchy(pointed, _pointerData, ExecuteEvents.pointerDownHandler);
		if (_pressed == null)
		{
			_pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(pointed);
		}
	}

	public void ReleaseEvent()
	{
		if (_pressed == null)
		{
			return;
		}
		ExecuteEvents.Execute(_pressed, _pointerData, ExecuteEvents.pointerUpHandler);
		if (ExecuteEvents.GetEventHandler<IPointerClickHandler>(GetPointedObject()) == _pressed)
		{
			ExecuteEvents.Execute(_pressed, _pointerData, ExecuteEvents.pointerClickHandler);
		}
		_pressed = null;
	}
}
