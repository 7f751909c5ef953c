/*
 * Tracks what the controller points at: each frame a thin sphere cast from PlayerInput along its
 * forward sets the hovered object, which other code reads through HasHoveredObject and
 * GetHoveredObject. Daydream app-button presses are forwarded to VRUIInput as tap and release
 * events. The handlers are added on enable and removed on disable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using PrineVia;

public class UIReticleUpdate : MonoBehaviour {

    private RaycastHit _hit;
    private bool _hitObject = false;
    private GameObject _hoveredObject;
    private ObjectTypes _hoveredObjectType;
    private bool _hoveringOverUsableObject = false;
    private bool _forceReticle = false;
    private bool _interactionsDisabledByInteractiveObject = false;
    private float _spherecastRadius = 0.05f;
    private float _raycastDistance = 50.0f;

    private bool _useReticleTransition = true;
    private float _reticleDistance = 0.65f;

    private void Awake() {
        // Uses a longer reticle distance, 1.25 instead of 0.65, in the scene named "menu".
        if(SceneManager.GetActiveScene().name == "menu") {
            _reticleDistance = 1.25f;
        }
    }

    private void OnEnable() {
        TBDaydreamController.instance.OnAppButtonDown += OnAppButtonDown;
        TBDaydreamController.instance.OnAppButtonUp += OnAppButtonUp;
    }

    private void OnDisable() {
        TBDaydreamController.instance.OnAppButtonDown -= OnAppButtonDown;
        TBDaydreamController.instance.OnAppButtonUp -= OnAppButtonUp;
    }

    private void Update() {
        // Casts a sphere of radius 0.05 up to 50 units; SphereCast does not report colliders the
        // sphere already overlaps at its start.
        _hitObject = Physics.SphereCast(PlayerInput.instance.transform.position, _spherecastRadius, PlayerInput.instance.transform.forward, out _hit, _raycastDistance);

        if (!_hitObject) {
            SetHoveredObject(null);
        } else {
            SetHoveredObject(_hit.collider.gameObject);
        }

        // Debug.DrawLine draws only in the editor Scene view, to show the hit point.
        if (HasHoveredObject()) {
            Debug.DrawLine(_hit.point, PlayerInput.instance.transform.position, Color.yellow);
        }

    }

    private void OnAppButtonDown() {
        VRUIInput.instance.TapEvent();
        Invoke("OnRelease", 0.1f);
    }

    private void OnAppButtonUp() {
        VRUIInput.instance.ReleaseEvent();
    }

    /// <summary>
    /// Compares against the stored hover target and resets the usable flag when it differs, then
    /// stores the new target.
    /// </summary>
    public void SetHoveredObject(GameObject obj, bool callHoverEvent = true) {
        if(_hoveredObject != obj) {
            _hoveringOverUsableObject = false;
        }
        _hoveredObject = obj;
    }

    /// <summary>
    /// Unity's overloaded != makes a destroyed hovered object count as none.
    /// </summary>
    public bool HasHoveredObject() {
        return _hoveredObject != null;
    }

    public GameObject GetHoveredObject() {
        return _hoveredObject;
    }
}
