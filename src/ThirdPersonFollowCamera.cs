/*
 * Moves a follow camera behind and above Kid.instance each LateUpdate, at a speed set by how far
 * Kid has drifted from a dead zone ahead of the camera. Awake parents the TBCameraRig under this
 * object and places it. Start seeds three 30-slot position buffers and begins a 0.1 s
 * self-rescheduling sample loop that turns their standard deviations into a movement-spread
 * vector. LateUpdate builds a target point, pushes it off geometry using linecasts and
 * ProximityManager rays, turns the dead-zone distance into a tracking speed through a curve, and
 * steps toward the target while shaping a looping movement sound. Rooting freezes the target and
 * stops sampling; the public setters ease height and distance with coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrineVia;
using DarkTonic.MasterAudio;

public class ThirdPersonFollowCamera : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened instance is the one exposed.
    /// </summary>
    public static ThirdPersonFollowCamera instance;

    /// <summary>
    /// Hides Component.transform with a reference cached in Awake; reads before Awake see null.
    /// </summary>
    [HideInInspector] public new Transform transform;

    private ProximityManager _ProximityManager;

    /// <summary>
    /// Copied from the inspector values in Awake by SetDefaultVals; ResetCameraVals eases back to
    /// them.
    /// </summary>
    private float _defaultHeight;
    private float _defaultDistance;

    [Header("Proximity Detection")]
    public bool useProximityDetection = true;
    /// <summary>
    /// Awake halves and rounds this into _actualRaysPerFrame, and LateUpdate fires that count
    /// twice. For example, 10 becomes 5 + 5, while 5 becomes RoundToInt(2.5) = 2 (rounds to even),
    /// giving 4 rays.
    /// </summary>
    public int raysPerFrame = 10;
    private float _sampleRate = 0.1f;
    
    private int _actualRaysPerFrame;

    [Header("Movement")]
    public float height = 2f;
    public float distance = 4.5f;
    public AnimationCurve cameraTrackingCurve = new AnimationCurve();
    public bool playMovementSound = true;
    /// <summary>
    /// While true, the target is frozen, the dead-zone direction is not refreshed, proximity
    /// correction is skipped, and position sampling is stopped.
    /// </summary>
    private bool _rooted;
    private bool _canMove = true;
    private float _lastCameraTrackingSpeed;
    private Vector4 _lastCorrectionVector;
    private float _lastAngleLerpVal;
    private float _safeRadius;
    private float _paddedSafeRadius;
    /// <summary>
    /// Length of each buffer, so 30 samples at 0.1 s cover 3 s; CalculateStdDev also divides by
    /// this minus one.
    /// </summary>
    private int _positionSamples = 30;
    private bool _useUnscaledTime;
    private Vector3 _targetCameraPos;
    private Vector3 _lastTargetCameraPos;
    /// <summary>
    /// Per-axis standard deviation of the buffered positions, not a velocity. Its magnitude scales
    /// the look direction, and its direction gives the vertical boost.
    /// </summary>
    private Vector3 _playerMovingVector = Vector3.zero;
    private float[] _playerPosXQueue;
    private float[] _playerPosYQueue;
    private float[] _playerPosZQueue;
    private Vector4 _correction;
    private Vector3 _kidPos;
    private Vector3 _lateralKidPos;
    private float _kidSpeedLerpVal;
    private float _cameraTrackingSpeed = 1f;
    private float _curveEvalValue;
    private float _lastCurveEvalValue;
    private float _maxMovementDistancePerFrame = 0.052f;

    [Header("Dead Zone")]
    public Vector2 forwardDeadzoneRadiusMultiplier = new Vector2(0.4f, 1f);
    public Vector2 backwardDeadzoneRadiusMultiplier = new Vector2(0, 1f);
    public Vector2 forwardMaxSpeedRadiusMultiplier = new Vector2(1f, 2f);
    public Vector2 backwardMaxSpeedRadiusMultiplier = new Vector2(0, 2f);
    public bool drawDeadZoneGizmos = true;
    /// <summary>
    /// Lies 2*distance ahead of and height below the camera, which is where Kid sits once the
    /// camera reaches its unobstructed target.
    /// </summary>
    private Vector3 _deadZoneCenter;
    private float _kidDistFromDeadZoneCenter;
    private Vector3 _kidDirectionFromDeadZoneCenter;

    private Vector3 _reticlePos;
    private Vector3 _lateralReticlePos;
    private Vector3 _directionFromKidToReticle;
    private float _forwardDirectionMovementAmt;
    private Vector3 _direction;
    private float _movementAmount;
    private Vector3 _reflectionDirection;
    private float _maxMovementDistPerFrameThisFrame;
    private Vector3 _destinationThisFrame;
    private float _distanceToDestinationThisFrame;
    private Vector3 _directionToDestinationThisFrame;
    private PlaySoundResult _movementSoundLoop;
    private float _soundMovementSpeed;

    private float _targetHeight;


    void Awake()
    {
        instance = this;
        transform = GetComponent<Transform>();
        _ProximityManager = GetComponent<ProximityManager>();
        SetDefaultVals();
        // Snapping to the rig first means SetParent keeps the rig at zero local offset, so moving
        // this object on the next line carries the rig with it.
        transform.position = TBCameraRig.instance.transform.position;
        TBCameraRig.instance.transform.SetParent(this.transform, true);
        transform.position = Kid.instance.Controller.transform.position - Vector3.forward * distance + Vector3.up * height;
        _actualRaysPerFrame = Mathf.RoundToInt(raysPerFrame * 0.5f);
    }

    void Start()
    {
        InitPlayerPosQueues();
        // One call is enough to start sampling, because SamplePlayerPosition re-invokes itself.
        SamplePlayerPosition();
        if (playMovementSound == true)
        {
            // The loop starts muted, 5 units ahead of the rig. playMovementSound stays false for
            // 0.5 s so LateUpdate leaves the sound alone until EnableMovementSound runs.
            _movementSoundLoop = MasterAudio.PlaySound3DAtVector3("player_movement_loop", TBCameraRig.instance.transform.position + TBCameraRig.instance.transform.forward * 5f);
            if (_movementSoundLoop != null)
                _movementSoundLoop.ActingVariation.VarAudio.volume = 0;
            playMovementSound = false;
            Invoke("EnableMovementSound", 0.5f);
        }
    }

    /// <summary>
    /// Every slot is filled with the current position, so the first deviation is 0 rather than a
    /// spread measured from the origin.
    /// </summary>
    void InitPlayerPosQueues()
    {
        _kidPos = Kid.instance.transform.position;
        _playerPosXQueue = new float[_positionSamples];
        _playerPosYQueue = new float[_positionSamples];
        _playerPosZQueue = new float[_positionSamples];
        for (int i = 0; i < _positionSamples; i++)
        {
            _playerPosXQueue[i] = _kidPos.x;
            _playerPosYQueue[i] = _kidPos.y;
            _playerPosZQueue[i] = _kidPos.z;
        }
    }

    void ClearQueues()
    {
        // Guards calls made before Start has allocated the buffers.
        if (_playerPosXQueue == null)
            return;
        for (int i = 0; i < _positionSamples; i++)
        {
            _playerPosXQueue[i] = 0;
            _playerPosYQueue[i] = 0;
            _playerPosZQueue[i] = 0;
        }
    }

    void SamplePlayerPosition()
    {
        _kidPos = Kid.instance.transform.position;
        // Each call adds one sample per axis through MathExtensions.Enqueue and then recomputes
        // the spread.
        MathExtensions.Enqueue(_playerPosXQueue, _kidPos.x);
        MathExtensions.Enqueue(_playerPosYQueue, _kidPos.y);
        MathExtensions.Enqueue(_playerPosZQueue, _kidPos.z);
        _playerMovingVector.x = CalculateStdDev(_playerPosXQueue);
        _playerMovingVector.y = CalculateStdDev(_playerPosYQueue);
        _playerMovingVector.z = CalculateStdDev(_playerPosZQueue);
        Invoke("SamplePlayerPosition", _sampleRate);
    }

    /// <summary>
    /// Sample standard deviation with an n-1 divisor that relies on values.Length equalling
    /// _positionSamples. Example: fifteen 0s and fifteen 1s give an average of 0.5 and a squared
    /// sum of 7.5; 7.5/29 = 0.259, and its square root is about 0.509.
    /// </summary>
    float CalculateStdDev(float[] values)
    {
        float avg = MathExtensions.Average(values);
        float squaredDifferencesSum = 0;
        for (int i = 0; i < values.Length; i++)
        {
            squaredDifferencesSum += Mathf.Pow(values[i] - avg, 2);
        }
        return Mathf.Sqrt(squaredDifferencesSum / (_positionSamples - 1));
    }

    void LateUpdate()
    {
        // Unscaled time keeps the camera moving while Time.timeScale is 0.
        float delta = _useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        Vector3 currPos = this.transform.position;
        Vector3 forward = transform.forward;

        _correction = Vector4.zero;

        // Calculate the movement target point
        _kidPos = Kid.instance.transform.position;
        _lateralKidPos = _kidPos;
        _lateralKidPos.y = 0;

        _reticlePos = ReticleManager.instance.transform.position;
        _lateralReticlePos = _reticlePos;
        _lateralReticlePos.y = 0;

        _directionFromKidToReticle = (_lateralReticlePos - _lateralKidPos).normalized;
        // A spread magnitude of 0 maps to 0, 3 or more maps to 1, and 1.5 maps to 0.5.
        _kidSpeedLerpVal = Mathf.InverseLerp(0, 3, _playerMovingVector.magnitude);
        // Uses the previous frame's _curveEvalValue to blend from the reticle direction toward
        // Kid's velocity direction; when Kid stands still the result is zero.
        var evalDirection = Vector3.Lerp(_directionFromKidToReticle, Kid.instance.Controller.GetVelocity().normalized, _curveEvalValue) * _kidSpeedLerpVal;
        _forwardDirectionMovementAmt = Vector3.Dot(evalDirection, forward);
        // The clamp keeps only the backward component, so only motion against the camera's forward
        // feeds the boost at 245.
        float belowForward = Mathf.Clamp(_forwardDirectionMovementAmt, -1, 0);
        belowForward = MathHelpers.Remap01(belowForward, 0, -1f);
        // 0 for purely horizontal spread and 1 for purely vertical spread.
        float downwardAmt = Mathf.Abs(Vector3.Dot(_playerMovingVector.normalized, Vector3.up));

        _forwardDirectionMovementAmt = Mathf.Abs(_forwardDirectionMovementAmt);

        if (_rooted == true)
        {
            _targetCameraPos = _lastTargetCameraPos;
        }
        else
        {
            // The target is 2*distance back along the camera's own forward and height up. Lerping
            // by delta moves it about 1.7% of the gap per frame at 60 fps.
            _targetCameraPos = _kidPos - 2 * distance * forward + Vector3.up * height;
            _targetCameraPos = Vector3.Lerp(_lastTargetCameraPos, _targetCameraPos, delta);
            _lastTargetCameraPos = _targetCameraPos;
        }

        // prevents camera from hitting the ground
        if (useProximityDetection == true && _curveEvalValue > 0.05f && _rooted == false)
        {
            RaycastHit hit;
            // If the path to the target is blocked, the target is pulled back to 10% short of the
            // hit. Example: target 5 units away, hit at 3, so the gap is 2 and the new target is
            // at 5 - 2.2 = 2.8.
            if (Physics.Linecast(currPos, _targetCameraPos, out hit, _ProximityManager.proximityMask))
            {
                _direction = (_targetCameraPos - currPos).normalized;
                _movementAmount = (_targetCameraPos - hit.point).magnitude;
                _targetCameraPos = _targetCameraPos - _direction * _movementAmount * 1.1f;
            }

            // Rays are sampled at both the target and the current position before the combined
            // correction is read back.
            _ProximityManager.FireRays(_actualRaysPerFrame, _targetCameraPos);
            _ProximityManager.FireRays(_actualRaysPerFrame, currPos);
            _correction = _ProximityManager.GetCorrectionVector();

            // When the view of the point 1 unit above Kid is blocked, this reflects the
            // camera-to-Kid direction off the hit surface, averages it into the xyz, and pulls w
            // halfway toward 1.
            if (Physics.Linecast(currPos, _kidPos + Vector3.up, out hit, _ProximityManager.proximityMask))
            {
                _direction = (_kidPos + Vector3.up - transform.position).normalized;
                _reflectionDirection = -1 * (2 * (Vector3.Dot(hit.normal, _direction) * hit.normal) - _direction);
                _correction.x = (_correction.x + _reflectionDirection.x) * 0.5f;
                _correction.y = (_correction.y + _reflectionDirection.y) * 0.5f;
                _correction.z = (_correction.z + _reflectionDirection.z) * 0.5f;
                _correction.w = (_correction.w + 1) * 0.5f;
            }

            // Smoothed against last frame's vector. In the else branch it resets to zero, so
            // re-enabling ramps up from zero.
            _correction = Vector4.Lerp(_lastCorrectionVector, _correction, delta);
        }

        else
        {
            _correction = Vector4.zero;
        }

        // end prevent camera from hitting the ground
        _targetCameraPos += (Vector3)_correction * Mathf.Lerp(0, 6, _correction.w);
        _lastCorrectionVector = _correction;

        _deadZoneCenter = currPos + 2 * distance * forward - Vector3.up * height;
        if (_rooted == false)
        {
            _kidDirectionFromDeadZoneCenter = _kidPos - _deadZoneCenter;
            _kidDistFromDeadZoneCenter = _kidDirectionFromDeadZoneCenter.magnitude;
            _kidDirectionFromDeadZoneCenter.Normalize();
        }
        float kidDirDotCamForward = Vector3.Dot(_kidDirectionFromDeadZoneCenter, forward);
        float signedKidDirDotForward = kidDirDotCamForward;
        kidDirDotCamForward = Mathf.Abs(kidDirDotCamForward);
        // With distance 4.5 and Kid straight ahead, the dead zone is 1.8 and the full-speed radius
        // is 4.5. Straight behind, both radii are 0, and InverseLerp then returns 0.
        float deadZoneDist = distance * (signedKidDirDotForward >= 0 ? Mathf.Lerp(forwardDeadzoneRadiusMultiplier.y, forwardDeadzoneRadiusMultiplier.x, kidDirDotCamForward) : Mathf.Lerp(backwardDeadzoneRadiusMultiplier.y, backwardDeadzoneRadiusMultiplier.x, kidDirDotCamForward));
        float maxSpeedDist = distance * (signedKidDirDotForward >= 0 ? Mathf.Lerp(forwardMaxSpeedRadiusMultiplier.y, forwardMaxSpeedRadiusMultiplier.x, kidDirDotCamForward) : Mathf.Lerp(backwardMaxSpeedRadiusMultiplier.y, backwardMaxSpeedRadiusMultiplier.x, kidDirDotCamForward));
        // InverseLerp clamps its result. Straight ahead, a distance of 3.15 gives (3.15 - 1.8)/2.7
        // = 0.5.
        _curveEvalValue = Mathf.InverseLerp(deadZoneDist, maxSpeedDist, _kidDistFromDeadZoneCenter);
        // Backward motion and vertical spread can each double the value before the clamp.
        _curveEvalValue *= 1 + belowForward;
        _curveEvalValue *= 1 + downwardAmt;
        _curveEvalValue = Mathf.Clamp01(_curveEvalValue);

        _curveEvalValue = Mathf.Lerp(_lastCurveEvalValue, _curveEvalValue, delta);

        _cameraTrackingSpeed = cameraTrackingCurve.Evaluate(_curveEvalValue);

        // soft transition between states
        _cameraTrackingSpeed = Mathf.Lerp(_lastCameraTrackingSpeed, _cameraTrackingSpeed, 5f * delta);
        _lastCameraTrackingSpeed = _cameraTrackingSpeed;

        _directionToDestinationThisFrame = _targetCameraPos - currPos;
        // Mathf.Lerp clamps the fraction speed*delta to 1, so a single step never passes the
        // target.
        _destinationThisFrame = Vector3.Lerp(currPos, _targetCameraPos, _cameraTrackingSpeed * Mathf.Lerp(1f, 1f, _forwardDirectionMovementAmt) * delta);
        if (_canMove == true)
        {
            if (playMovementSound == true)
            {
                // A 0.02 threshold both stops the loop when the camera is nearly still and
                // restarts it once it moves again (also when it could not be played, null).
                if (_movementSoundLoop != null && _movementSoundLoop.ActingVariation.IsPlaying == true && _soundMovementSpeed < 0.02f)
                {
                    _movementSoundLoop.ActingVariation.Stop(false, false);
                }
                else if ((_movementSoundLoop == null || _movementSoundLoop.ActingVariation.IsPlaying == false) && _soundMovementSpeed > 0.02f)
                {
                    _movementSoundLoop = MasterAudio.PlaySound3DAtVector3("player_movement_loop", TBCameraRig.instance.transform.position + TBCameraRig.instance.transform.forward * 5f);
                    if (_movementSoundLoop != null)
                    {
                        _movementSoundLoop.ActingVariation.VarAudio.volume = 0;
                        _movementSoundLoop.ActingVariation.VarAudio.Play();
                    }
                }
                // The step length is divided by 3 and by Time.fixedDeltaTime, not the frame delta.
                // With fixedDeltaTime 0.02, a 0.03-unit step gives 0.5.
                float distPerSec = Mathf.Clamp((_destinationThisFrame - transform.position).magnitude / 3f / Time.fixedDeltaTime, 0, 1);
                _soundMovementSpeed = Mathf.Lerp(_soundMovementSpeed, distPerSec, Time.fixedDeltaTime * 5f);
                if (_movementSoundLoop != null)
                {
                    _movementSoundLoop.ActingVariation.DistortionFilter.distortionLevel = 0.4f * _soundMovementSpeed;
                    _movementSoundLoop.ActingVariation.AdjustVolume(0.2f * _soundMovementSpeed);
                    // Distortion rises to 0.4 and volume to 0.2. The emitter is placed ahead of
                    // the rig along the step, scaled by 5 times the smoothed speed.
                    _movementSoundLoop.ActingVariation.Trans.position = TBCameraRig.instance.transform.position + (_destinationThisFrame - transform.position) * 5f * _soundMovementSpeed;
                }
            }
            transform.position = _destinationThisFrame;
        }
        // Saved even when the camera cannot move, so smoothing continues from the latest value.
        _lastCurveEvalValue = _curveEvalValue;
    }

    void EnableMovementSound()
    {
        playMovementSound = true;
    }

    void SetDefaultVals()
    {
        _defaultHeight = height;
        _defaultDistance = distance;
    }

    public void ResetCameraVals(float transitionSpeed = 2f)
    {
        // Cancels every running coroutine on this component, including LerpHeight and
        // LerpDistance, before starting the new transition.
        StopAllCoroutines();
        StartCoroutine(LerpRoutine(_defaultHeight, _defaultDistance, transitionSpeed));
    }

    public void SetCameraVals(float height, float distance, float transitionSpeed = 1f)
    {
        StopAllCoroutines();
        StartCoroutine(LerpRoutine(height, distance, transitionSpeed));
    }

    public void SetCameraHeight(float height)
    {
        // Other transitions are not stopped here, so a running LerpRoutine may write the same
        // field in the same frames.
        StartCoroutine(LerpHeight(height));
    }

    public void SetCameraDistance(float distance)
    {
        StartCoroutine(LerpDistance(distance));
    }

    /// <summary>
    /// Only the fields change; the camera still eases toward the new offsets through the smoothed
    /// target.
    /// </summary>
    public void SetCameraValsInstant(float height, float distance)
    {
        this.height = height;
        this.distance = distance;
    }

    IEnumerator LerpRoutine(float height, float distance, float transitionSpeed)
    {
        // Duration is the largest change divided by speed: height 2→3 and distance 4.5→6 at speed
        // 1 take 1.5 s. With no change, the loop is skipped and the values are assigned at once.
        float largestChange = Mathf.Max(Mathf.Abs(height - this.height), Mathf.Abs(distance - this.distance));
        float startTime = Time.time;
        float transitionDuration = largestChange / transitionSpeed;
        float endTime = startTime + transitionDuration;
        float startHeight = this.height;
        float startDistance = this.distance;
        while (Time.time < endTime)
        {
            this.height = Mathf.Lerp(startHeight, height, (Time.time - startTime) / transitionDuration);
            this.distance = Mathf.Lerp(startDistance, distance, (Time.time - startTime) / transitionDuration);
            yield return null;
        }
        this.height = height;
        this.distance = distance;
    }

    IEnumerator LerpHeight(float height)
    {
        float startTime = Time.time;
        // Fixed rate of 2 units per second.
        float transitionDuration = Mathf.Abs(height - this.height) / 2f;
        float endTime = startTime + transitionDuration;
        float startHeight = this.height;
        while (Time.time < endTime)
        {
            this.height = Mathf.Lerp(startHeight, height, (Time.time - startTime) / transitionDuration);
            yield return null;
        }
        this.height = height;
    }

    IEnumerator LerpDistance(float distance)
    {
        float startTime = Time.time;
        float transitionDuration = Mathf.Abs(distance - this.distance) / 2f;
        float endTime = startTime + transitionDuration;
        float startDistance = this.distance;
        while (Time.time < endTime)
        {
            this.distance = Mathf.Lerp(startDistance, distance, (Time.time - startTime) / transitionDuration);
            yield return null;
        }
        this.distance = distance;
    }

    public void ResetCameraPosition()
    {
        // Offsets along world -Z by a single distance, not the 2*distance used along the camera
        // forward in LateUpdate. The target and buffers are left as they are.
        transform.position = Kid.instance.transform.position - Vector3.forward * distance + Vector3.up * height;
    }

    public void SetRooted(bool val)
    {
        // Repeated calls with the same value do nothing.
        if (_rooted == val)
            return;
        _rooted = val;
        if (_rooted == true)
        {
            // CancelInvoke stops every pending Invoke here, including a pending
            // EnableMovementSound. _playerMovingVector keeps its last value while rooted.
            CancelInvoke();
            ClearQueues();
        }
        else
        {
            InitPlayerPosQueues();
            SamplePlayerPosition();
        }
    }

    public void SetCameraCanMove(bool canMove)
    {
        // A camera that may not move is rooted.
        SetRooted(!canMove);
        _canMove = canMove;
    }

    public void SetCameraPositionsRelativeToOrientation(float height, float distance, Vector3 kidPos)
    {
        // The dead-zone centre is recomputed in the next LateUpdate. The height and distance
        // arguments are used only for this snap and are not stored.
        _deadZoneCenter = kidPos;
        _targetCameraPos = kidPos - 2 * distance * transform.forward + Vector3.up * height;
        _lastTargetCameraPos = _targetCameraPos;
        transform.position = _targetCameraPos;
        // Cancelling before reseeding prevents a second sampling loop. Sampling restarts here even
        // if the camera is rooted.
        CancelInvoke();
        ClearQueues();
        InitPlayerPosQueues();
        SamplePlayerPosition();
    }

    public void SetUseUnscaledTime(bool val)
    {
        // Affects only LateUpdate's delta; the coroutines still use Time.time, and the sound code
        // uses Time.fixedDeltaTime.
        _useUnscaledTime = val;
    }
}
