/*
 * Makes the car's rigidbody kinematic while a Rider holds it and lets physics run again on
 * release. After release, a fresh coroutine polls until the body sleeps and then freezes it again.
 * Landing hits at or below the car spawn an impact effect, play two sounds and punch the carBody's
 * position and rotation. The _bouncing flag blocks a second landing response until the rotation
 * punch finishes.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;
using System.Collections;

public class JunkyardCar : MonoBehaviour
{
    [HideInInspector]
    public Transform transform;
    public Transform carBody;
    Rider _Rider;
    Rigidbody _Rigidbody;
    IEnumerator _checkSleepRoutine;
    bool _bouncing = false;

    [System.Serializable]
    public class RigidbodyEvent : UnityEngine.Events.UnityEvent { };
    public RigidbodyEvent OnKinematicTrue;
    public RigidbodyEvent OnKinematicFalse;

    void Awake()
    {
        transform = GetComponent<Transform>();
        _Rider = GetComponent<Rider>();
        _Rigidbody = GetComponent<Rigidbody>();
        // Created but not started, so SetKinematic(true) always has an enumerator it can pass to
        // StopCoroutine.
        _checkSleepRoutine = CheckSleepRoutine();
    }

    void OnEnable()
    {
        if (_Rider != null)
        {
            _Rider.OnRiderGrabbed += OnRiderGrabbed;
            _Rider.OnRiderReleased += OnRiderReleased;
        }

        // Clears the flag on every enable so the next landing can react.
        SetBouncing(false);
    }

    void OnDisable()
    {
        if (_Rider != null)
        {
            _Rider.OnRiderGrabbed -= OnRiderGrabbed;
            _Rider.OnRiderReleased -= OnRiderReleased;
        }
    }

    void OnRiderGrabbed()
    {
        SetKinematic(true);
    }

    void OnRiderReleased()
    {
        SetKinematic(false);
    }

    IEnumerator CheckSleepRoutine()
    {
        // Checks once per frame until the physics engine puts the body to sleep.
        while (!_Rigidbody.IsSleeping())
            yield return null;

        SetKinematic(true);
    }

    public void SetKinematic(bool val)
    {
        _Rigidbody.isKinematic = val;

        if (val)
        {
            // Stops a pending sleep check when the car is grabbed. When CheckSleepRoutine itself
            // reaches this call, it stops its own, already finishing, run.
            if (_checkSleepRoutine != null)
                StopCoroutine(_checkSleepRoutine);

            if (OnKinematicTrue != null)
                OnKinematicTrue.Invoke();
        }
        else
        {
            // Each release needs a new enumerator, because a finished or stopped IEnumerator does
            // not start over. Storing it lets the next SetKinematic(true) stop this run.
            _checkSleepRoutine = CheckSleepRoutine();
            StartCoroutine(_checkSleepRoutine);

            if (OnKinematicFalse != null)
                OnKinematicFalse.Invoke();
        }
    }

    public void OnCollisionEnter(Collision other)
    {
        // Ignores contacts more than 0.03 above the pivot. For example, with the pivot at y 1.00,
        // a contact at 1.05 is skipped and one at 1.02 counts.
        if (other.contacts[0].point.y > transform.position.y + .03f)
            return;

        if (_bouncing)
            return;

        SetBouncing(true);
        PoolBoss.SpawnInPool("Impact-Car-VFX", transform.position, Quaternion.Euler(-90, 0, 0));
        MasterAudio.PlaySound3DAtTransform("car_land", transform);
        MasterAudio.PlaySound3DAtTransform("car_arrive", transform);
        DOTween.Punch(() => carBody.localPosition, x => carBody.localPosition = x, Vector3.down * .11f, 1f, 5, 1f);
        // Only this 1 second rotation punch clears _bouncing; the position punch also lasts 1
        // second.
        DOTween.Punch(() => carBody.localEulerAngles, x => carBody.localEulerAngles = x, Vector3.right * 5f, 1f, 3, 1f).OnComplete(() => { SetBouncing(false); });
    }

    void SetBouncing(bool val)
    {
        _bouncing = val;
    }
}
