using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PrineVia {
	/// <summary>
	/// uGUI input module for the pointer controller, run by the EventSystem on its object. Each frame
	/// it casts the controller's ray from the rig centre against the world-space UI, moves cursor 0
	/// to the point hit, and sends pointer enter/exit, down/up and click (click button) events.
	/// Graphics count when they are raycast targets, their canvas has an enabled GraphicRaycaster,
	/// and no CanvasGroup above them blocks raycasts. The hit drawn on top wins: higher canvas
	/// sorting order, then nearer, then later in hierarchy order.
	/// </summary>
	public class TBUGUIInput : BaseInputModule {
		public static TBUGUIInput instance;

		/// <summary>
		/// Cursor 0 is the pointer's cursor on the UI; one is made if none is assigned.
		/// </summary>
		public Transform[] cursors;
		public float cursorDefaultDistance = 2f;

		private PointerEventData _pointerData;

		protected override void Awake() {
			instance = this;
			if (cursors == null || cursors.Length == 0) {
				cursors = new Transform[] { new GameObject("UICursor").transform };
				cursors[0].SetParent(transform, false);
			}
		}

		public override void Process() {
			if (_pointerData == null) {
				_pointerData = new PointerEventData(eventSystem);
			}

			Transform center = TBCameraRig.instance.GetTBCenter();
			Ray ray = new Ray(center.position, TBCameraRig.instance.transform.rotation * TBDaydreamController.GetRotation() * Vector3.forward);
			RaycastResult hit = Raycast(ray);
			_pointerData.pointerCurrentRaycast = hit;

			cursors[0].position = hit.isValid ? hit.worldPosition : ray.GetPoint(cursorDefaultDistance);
			cursors[0].rotation = Quaternion.LookRotation(ray.direction);

			HandlePointerExitAndEnter(_pointerData, hit.gameObject);

			if (TBDaydreamController.GetButtonDown(TBAVRInputType.ClickButton)) {
				_pointerData.eligibleForClick = true;
				_pointerData.pointerPressRaycast = hit;
				_pointerData.rawPointerPress = hit.gameObject;
				GameObject pressed = ExecuteEvents.ExecuteHierarchy(hit.gameObject, _pointerData, ExecuteEvents.pointerDownHandler);
				_pointerData.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit.gameObject);
			}

			if (TBDaydreamController.GetButtonUp(TBAVRInputType.ClickButton)) {
				ExecuteEvents.Execute(_pointerData.pointerPress, _pointerData, ExecuteEvents.pointerUpHandler);
				GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(hit.gameObject);
				if (_pointerData.eligibleForClick && clickHandler != null && _pointerData.pointerPress == clickHandler) {
					ExecuteEvents.Execute(clickHandler, _pointerData, ExecuteEvents.pointerClickHandler);
				}
				_pointerData.eligibleForClick = false;
				_pointerData.pointerPress = null;
				_pointerData.rawPointerPress = null;
			}
		}

		public override bool IsPointerOverGameObject(int pointerId) {
			return _pointerData != null && _pointerData.pointerEnter != null;
		}

		private RaycastResult Raycast(Ray ray) {
			RaycastResult best = new RaycastResult();
			int bestOrder = 0;
			List<int> bestPath = null;
			Vector3[] corners = new Vector3[4];

			foreach (Graphic graphic in FindObjectsOfType<Graphic>()) {
				RectTransform rect = graphic.rectTransform;
				if (!graphic.raycastTarget || !graphic.isActiveAndEnabled || rect == null || !ReceivesRaycasts(graphic)) {
					continue;
				}
				// Graphics seen from behind are skipped.
				if (Vector3.Dot(ray.direction, rect.forward) <= 0f) {
					continue;
				}
				rect.GetWorldCorners(corners);
				Plane plane = new Plane(corners[0], corners[1], corners[2]);
				float distance;
				if (!plane.Raycast(ray, out distance)) {
					continue;
				}
				Vector3 point = ray.GetPoint(distance);
				Vector3 local = rect.InverseTransformPoint(point);
				if (!rect.rect.Contains(new Vector2(local.x, local.y))) {
					continue;
				}

				int order = SortingOrder(graphic);
				List<int> path = DrawPath(rect);
				bool better = !best.isValid
					|| order > bestOrder
					|| (order == bestOrder && distance < best.distance - 0.001f)
					|| (order == bestOrder && Mathf.Abs(distance - best.distance) <= 0.001f && DrawnAfter(path, bestPath));
				if (better) {
					best.gameObject = graphic.gameObject;
					best.distance = distance;
					best.worldPosition = point;
					best.worldNormal = -rect.forward;
					bestOrder = order;
					bestPath = path;
				}
			}
			return best;
		}

		private static bool ReceivesRaycasts(Graphic graphic) {
			Canvas canvas = graphic.canvas;
			if (canvas == null) {
				return false;
			}
			GraphicRaycaster raycaster = canvas.GetComponent<GraphicRaycaster>();
			if (raycaster == null || !raycaster.enabled) {
				return false;
			}
			for (Transform t = graphic.transform; t != null; t = t.parent) {
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled) {
					if (!group.blocksRaycasts) {
						return false;
					}
					if (group.ignoreParentGroups) {
						break;
					}
				}
			}
			return true;
		}

		private static int SortingOrder(Graphic graphic) {
			for (Transform t = graphic.transform; t != null; t = t.parent) {
				Canvas canvas = t.GetComponent<Canvas>();
				if (canvas != null && (canvas.overrideSorting || canvas.isRootCanvas)) {
					return canvas.sortingOrder;
				}
			}
			return 0;
		}

		private static List<int> DrawPath(Transform t) {
			List<int> path = new List<int>();
			for (; t != null; t = t.parent) {
				path.Insert(0, t.GetSiblingIndex());
			}
			return path;
		}

		// Later siblings, and children after their parent, are drawn on top.
		private static bool DrawnAfter(List<int> a, List<int> b) {
			for (int i = 0; i < a.Count && i < b.Count; i++) {
				if (a[i] != b[i]) {
					return a[i] > b[i];
				}
			}
			return a.Count > b.Count;
		}
	}
}
