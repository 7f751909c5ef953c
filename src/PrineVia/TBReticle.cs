using System;
using UnityEngine;

namespace PrineVia
{
	/// <summary>
	/// The framework's pointer: casts a ray along this object's forward each frame, raises hover
	/// enter/exit when the object under it changes and selected when the controller's click
	/// button goes down over an object.
	/// </summary>
	public class TBReticle : MonoBehaviour
	{
		public static event Action<GameObject> OnObjectSelected;
		public static event Action<GameObject> OnObjectHoverEnter;
		public static event Action<GameObject> OnObjectHoverExit;

		public float maxDistance = 100f;
		public LayerMask interactionMask = ~0;

		private GameObject _hoveredObject;

		void Update()
		{
			RaycastHit hit;
			GameObject hovered = null;
			if (Physics.Raycast(transform.position, transform.forward, out hit, maxDistance, interactionMask))
			{
				hovered = hit.collider.gameObject;
			}

			if (hovered != _hoveredObject)
			{
				if (_hoveredObject != null && OnObjectHoverExit != null)
				{
					OnObjectHoverExit(_hoveredObject);
				}
				_hoveredObject = hovered;
				if (_hoveredObject != null && OnObjectHoverEnter != null)
				{
					OnObjectHoverEnter(_hoveredObject);
				}
			}

			if (_hoveredObject != null && TBDaydreamController.GetButtonDown(TBAVRInputType.ClickButton) && OnObjectSelected != null)
			{
				OnObjectSelected(_hoveredObject);
			}
		}
	}
}
