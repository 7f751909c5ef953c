/*
 * Moves an NPC with a CharacterController under the control of one AI from its list. Awake points
 * every AI back at this controller and subscribes to each AI's enable event so that AI becomes
 * current. Each Update checks all AIs' triggers, runs the current one and pushes the speed to the
 * animator. The controller's destination-reached and blocked events are forwarded to the current
 * AI while the component is enabled.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;


public class NPCController : BaseCharacterController {

    public Animator animator;
    public BaseNPCAI[] AI;
    BaseNPCAI _currentAI;

    public float maxSpeed = 1f;
    public float climbDuration = 0.3f;

    int _speedFloatHash = -1;
    int _speedMultiplierFloatHash = -1;
    int _climbTriggerHash = -1;
    int _scaredAmountFloatHash = -1;

    float _maxSpeedMultiplier = 1f;
    float _defaultMaxSpeed;
    float _scaredAmount;

    float _lastSpeed;

    protected override void MoveCharacterController() {
        Vector3 vel = GetVelocity() * maxSpeed;
        // Horizontal velocity is scaled by maxSpeed, and the negative gravity value is applied as
        // a constant downward speed each frame.
        _CharacterController.Move(new Vector3(vel.x, -_gravity, vel.z) * Time.deltaTime);
    }

    void Awake() {
        Init();

        _speedFloatHash = Animator.StringToHash("speedFloat");
        _speedMultiplierFloatHash = Animator.StringToHash("speedMultiplierFloat");
        _climbTriggerHash = Animator.StringToHash("climbTrigger");
        _scaredAmountFloatHash = Animator.StringToHash("scaredAmountFloat");
        // Captured from the inspector value; SetMaxSpeed and SetSpeedMultiplier both scale against
        // it.
        _defaultMaxSpeed = maxSpeed;

        animator.SetFloat(_speedMultiplierFloatHash, 1f);

        for (int i=0; i<AI.Length; i++) {
            if(AI[i]) {
                AI[i].Controller = this;
                // A per-iteration local, so each handler captures its own AI rather than the
                // shared loop variable.
                BaseNPCAI ai = AI[i];
                ai.AIEnabled += () => _currentAI = ai;
            }
        }
    }

    protected override void Update() {
        // An AI cannot check its activate triggers while its object is inactive, so the controller
        // checks every AI's triggers.
        for (int i=0; i<AI.Length; i++) {
            if(AI[i]) AI[i].CheckTriggers();
        }

        if(_currentAI) {
            if(_currentAI.gameObject.activeInHierarchy) {
                _currentAI.Run();
            }
        }
        else {
            // Without a current AI the NPC is brought to a stop; a current AI whose object is
            // inactive is skipped and the speed is left as it is.
            SetSpeed(0f, false);
        }

        base.Update();

        // The speed is sent to the animator only when it changed since the last frame.
        if(_lastSpeed != _currentSpeed) {
            if(animator) {
                animator.SetFloat (_speedFloatHash, _currentSpeed);
            }

            _lastSpeed = _currentSpeed;
        }
    }

    IEnumerator ClimbRoutine() {
        float progress = 0f;
        Vector3 prevPos = transform.position;

        SetClimbing (true);

        animator.SetTrigger(_climbTriggerHash);

        while(progress<1f) {
            progress += Time.deltaTime / climbDuration;
            // Lerp clamps the final frame's overshoot past 1, so the NPC lands exactly on the jump
            // target; with climbDuration 0.3 at 60 fps this takes about 18 frames.
            transform.position = Vector3.Lerp (prevPos, _jumpToPos, progress);

            yield return null;
        }

        SetClimbing (false);
    }

    protected override void StartClimbAnimation() {
        StartCoroutine (ClimbRoutine());
    }

    public void TurnToFaceKid() {
        Vector3 dir = Kid.instance.transform.position - transform.position;
        StartCoroutine (TurnToFace(dir));
    }

    void AIOnReachedDestination() {
        if(_currentAI) _currentAI.DestinationReached ();
    }

    void AIOnBlocked() {
        if (_currentAI) _currentAI.Blocked ();
    }

    void OnEnable() {
        OnReachedDestination += AIOnReachedDestination;
        OnBlocked += AIOnBlocked;
    }

    void OnDisable() {
        OnReachedDestination -= AIOnReachedDestination;
        OnBlocked -= AIOnBlocked;
    }

    public void EnableAI(int index) {
        for (int i=0; i<AI.Length; i++) {
            AI[i].Disable ();
        }
        AI[index].Enable ();
        _currentAI = AI[index];
    }

    public void EnableAI(BaseNPCAI ai) {
        for (int i = 0; i < AI.Length; i++) {
            AI[i].Disable();
        }
        ai.Enable ();
        _currentAI = ai;
    }

    public void SetMaxSpeed(float val) {
        maxSpeed = val;
        // The multiplier is relative to the inspector speed: with a default of 2, SetMaxSpeed(3)
        // gives a multiplier of 1.5 for the animation speed.
        _maxSpeedMultiplier = val / _defaultMaxSpeed;
        animator.SetFloat(_speedMultiplierFloatHash, _maxSpeedMultiplier);
    }

    public void SetSpeedMultiplier(float multiplier) {
        // The inverse of SetMaxSpeed: with a default of 2, a multiplier of 1.5 sets maxSpeed to 3.
        maxSpeed = _defaultMaxSpeed * multiplier;
        _maxSpeedMultiplier = multiplier;
        animator.SetFloat(_speedMultiplierFloatHash, _maxSpeedMultiplier);
    }

    public void SetScared(bool val) {
        // Stops this NPC's running blend first so two tweens never write the scared amount at
        // once; the new blend starts from the current value. The id is this controller, so other
        // NPCs' blends run on.
        DOTween.Kill(this, false);

        if(val) {
            DOVirtual.Float(_scaredAmount, 1f, 0.5f, UpdateScaredAmount)
                .SetId(this).SetEase(Ease.Linear);
        }
        else {
            DOVirtual.Float(_scaredAmount, 0f, 0.5f, UpdateScaredAmount)
                .SetId(this).SetEase(Ease.Linear);
        }
    }

    void UpdateScaredAmount(float val) {
        animator.SetFloat(_scaredAmountFloatHash, val);
        // Keeps the last written value so the next SetScared blend starts from it.
        _scaredAmount = val;
    }
}
