/*
 * Turns a UI element toward the first UGUI cursor while hovered, then eases it back to its
 * starting rotation when hover ends or the object is disabled.
 */
using UnityEngine;
using PrineVia;

public class UILookAtCursor : MonoBehaviour {

    private Quaternion _targetRotation = new Quaternion();
    private Quaternion _initialRotation;
    private bool _trackCursor = false;

    private void Awake() {
        _initialRotation = transform.rotation;
    }

    private void OnDisable() {
        OnHoverExit();
    }

    public void OnHoverExit() {
        _trackCursor = false;
        _targetRotation = _initialRotation;
    }

    public void OnHoverEnter() {
        _trackCursor = true;
    }

    private void Update() {
        if(_trackCursor) {
            _targetRotation = Quaternion.LookRotation(TBUGUIInput.instance.cursors[0].transform.position - TBCameraRig.instance.transform.position);
        }
        // Each frame closes a fraction 2·deltaTime of the remaining angle, about 3.3% at 60 fps,
        // so the motion slows as it nears the target.
        transform.rotation = Quaternion.Slerp(transform.rotation, _targetRotation, 2.0f * Time.deltaTime);
    }
}
