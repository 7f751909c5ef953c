/*
 * Runs a toy robot treasure. While enabled, its hinged parts swing under physics; when disabled
 * they ease back to a zero local rotation. A button press plays a sound and flickers a set of
 * images. Awake collects the rigidbody of every hinge joint in the children and hides the images.
 * The flicker coroutine handle doubles as a guard, so a press during a flicker is ignored.
 */
using UnityEngine;
using PrineVia;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class TreasureToyRobotBehavior : TreasureBehavior {

    public Image[] flickerImages;

    private Rigidbody[] _rigidbodies;
    /// <summary>
    /// Both colors are the same red and only alpha differs, so flickering toggles visibility.
    /// </summary>
    private Color32 _onColor = new Color32(255, 0, 0, 255);
    private Color32 _offColor = new Color32(255, 0, 0, 0);
    /// <summary>
    /// Cached and reused by every yield, so no new allocation is made for each wait.
    /// </summary>
    private WaitForSeconds _flickerSpan = new WaitForSeconds(0.05f);
    private Coroutine _flickerRoutine;

    void Awake()
    {
        HingeJoint[] joints = GetComponentsInChildren<HingeJoint>();
        _rigidbodies = new Rigidbody[joints.Length];
        for (int i = 0; i < joints.Length; i++) {
            _rigidbodies[i] = joints[i].GetComponent<Rigidbody>();
        }

        ToggleImages(false);
    }

    protected override void OnEnable()
    {
        ToggleJoints(true);
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        // Cleared so that the next press after re-enabling can start a new flicker.
        _flickerRoutine = null;
        ToggleImages(false);
        ToggleJoints(false);
        base.OnDisable();
    }

    protected override void OnButtonDown()
    {
        base.OnButtonDown();
        if (_flickerRoutine != null) {
            return;
        }
        MasterAudio.PlaySound3DFollowTransform("treasure_robot_01", transform);
        ToggleImages(true);
        _flickerRoutine = StartCoroutine(FlickerRoutine());
    }

    IEnumerator FlickerRoutine()
    {
        // Twenty cycles of on and off at 0.05 seconds each last about two seconds.
        int flickers = 20;
        while (flickers > 0) {
            for (int i = 0; i < flickerImages.Length; i++) {
                flickerImages[i].color = _onColor;
            }
            yield return _flickerSpan;
            for (int i = 0; i < flickerImages.Length; i++) {
                flickerImages[i].color = _offColor;
            }
            yield return _flickerSpan;
            flickers--;
        }
        ToggleImages(false);
        _flickerRoutine = null;
    }

    void ToggleImages(bool on)
    {
        for (int i = 0; i < flickerImages.Length; i++) {
            flickerImages[i].gameObject.SetActive(on);
        }
    }

    void ToggleJoints(bool on)
    {
        if (on) {
            for (int i = 0; i < _rigidbodies.Length; i++) {
                _rigidbodies[i].isKinematic = !on;
                // Pending rotate tweens are killed so they do not fight the physics.
                _rigidbodies[i].transform.DOKill();
            }
        }
        else {
            for (int i = 0; i < _rigidbodies.Length; i++) {
                _rigidbodies[i].isKinematic = !on;
                // The part is made kinematic before tweening, so physics no longer moves it while
                // it eases back over half a second.
                _rigidbodies[i].transform.DOLocalRotate(Vector3.zero, .5f);
            }
        }
    }
}
