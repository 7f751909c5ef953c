/*
 * Drives the kid's Animator IK on each IK pass. Three helper target transforms (look, right hand,
 * left hand) are eased toward goals read from the kid's controller, then the look-at and hand
 * position weights are eased toward 1 or 0. Awake creates those targets and caches components, so
 * OnAnimatorIK depends on Awake having run. Each weight is lerped from the last value stored, so
 * any change fades in over several frames. Head and body look weights can be changed from outside
 * and later restored to the values captured in Awake.
 */
using UnityEngine;

public class KidIK : MonoBehaviour
{
	public enum IKTargetType
	{
		None,
		Other,
		PlayerHead,
		Reticle,
		Enemy
	}

	public static KidIK instance;
	
	/// <summary>
	/// Hides the inherited transform property with a field that Awake fills, so any read before
	/// Awake gets null.
	/// </summary>
	[HideInInspector] public Transform transform;

    [Header("Debug")]
	public bool drawIKGizmos = false;
    
    /// <summary>
    /// Passed on every SetLookAtWeight call as the body and head parts of the look-at blend.
    /// </summary>
    private float _bodyWeight = 0.1f;
    private float _headWeight = 1.0f;
    private float _maxDistForKidToWave = 5.0f;
    private bool _checkPlayerPosition = true;

    private Animator _Animator;
	private Transform _PlayerHead;
    private BoneReferences _BoneReferences;
 
    private Transform _LookTarget;
    private Transform _RightHandTarget;
    private Transform _LeftHandTarget;

    private bool _facingPlayer;
    private float _lookAtWeight, _lastLookAtWeight;
    private float _rightHandWeight, _lastRightHandWeight;
    private float _leftHandWeight, _lastLeftHandWeight;
    private Vector3 _lookAtPosition, _lastLookAtPosition;

    /// <summary>
    /// Looks up Kid lazily; Unity's bool check also treats a destroyed component as missing, so it
    /// is fetched again then.
    /// </summary>
    protected Kid _Kid
    {
        get
        {
            if (!__Kid ) 
            {
                __Kid = GetComponent<Kid> ();
			}
            return __Kid;
		}
	}
    private Kid __Kid;

    private float _defaultBodyWeight;
    private float _defaultHeadWeight;

    private float _sqrMaxDistForKidToWave;
    
    void Awake()
    {
        instance = this;
        transform = GetComponent<Transform>();

        _Animator = GetComponent<Animator>();
        
		_PlayerHead = PrineVia.TBCameraRig.instance.GetTBCenter ();
		_BoneReferences = GetComponentInChildren<BoneReferences>();
        
		// Created unparented in world space; only MoveIKTargets moves them, so they do not follow
		// the kid's hierarchy on their own.
		_LookTarget = new GameObject( "IK-LookTarget" ).transform;
        _RightHandTarget = new GameObject( "IK-RightHandTarget" ).transform;
        _LeftHandTarget = new GameObject( "IK-LeftHandTarget" ).transform;

        _sqrMaxDistForKidToWave = _maxDistForKidToWave * _maxDistForKidToWave;

        // Snapshot used by ResetBodyAndHeadWeights.
        _defaultBodyWeight = _bodyWeight;
        _defaultHeadWeight = _headWeight;
    }
    
	void OnAnimatorIK()
	{
        if (!_Animator) return;

        // Targets move first so that this pass applies this frame's positions.
        MoveIKTargets();

        // look animation
        if( _Kid.Controller.GetAttentionTarget() && TargetInteractiveObjectAllowsIK() && _Kid.Controller.AttentionTargetInView() )
        {
            // The look weight rises only with an attention target in view and no targeted
            // interactive object that forbids IK; otherwise it fades to 0.
            _Animator.SetLookAtPosition( _LookTarget.transform.position );
            LerpLookAtWeight( 1.0f );
        }
        else
        {
            LerpLookAtWeight( 0.0f );
        }

        // right hand IK target
        ApplyRightHandIK();

        // left hand IK target
        ApplyLeftHandIK();
        
        // point hand animation
        if( _Kid.Controller.HasPointTarget() && !_Kid.GetTargetInteractiveObject() && _Kid.Controller.PointTargetInView())
        {
            // Only the pointing hand can rise and the other fades out. Any targeted interactive
            // object cancels pointing for both hands.
            if( _Kid.Controller.IsPointingWithLeftHand() )
            {
                // HasPointTarget alone is not enough; the weight climbs only while IsPointing is
                // true.
                LerpLeftHandWeight( _Kid.Controller.IsPointing() ? 1.0f : 0.0f );
                LerpRightHandWeight( 0.0f );
            }
            else
            {
                LerpLeftHandWeight( 0.0f );
                LerpRightHandWeight( _Kid.Controller.IsPointing() ? 1.0f : 0.0f );
            }
        }
        else
        {
            LerpLeftHandWeight( 0.0f );
            LerpRightHandWeight( 0.0f );
        }
    }

    /// <summary>
    /// True when nothing is targeted; otherwise the object's allowKidIK flag decides.
    /// </summary>
    private bool TargetInteractiveObjectAllowsIK()
    {
        KidInteractiveObject interactiveObject = _Kid.GetTargetInteractiveObject();
        return interactiveObject == null || interactiveObject.allowKidIK;
    }

    /// <summary>
    /// Each target covers a fraction of its remaining gap per frame. With no attention target in
    /// view, the look goal is 3 units ahead of the head bone. Hands rest on their own bones when
    /// not pointing, so fading the weight out causes no jump.
    /// </summary>
    void MoveIKTargets()
    {
        // At 60 fps this is about 0.083 of the gap per frame. At a frame time of 0.2 s or more,
        // Lerp clamps t to 1 and the target snaps.
        float dampAmount = Time.deltaTime * 5;
        Vector3 targetPosition;
        
        // attention IK target
        if( _Kid.Controller.GetAttentionTarget() == null || !_Kid.Controller.AttentionTargetInView() )
        {
            targetPosition = _BoneReferences.head.position + _BoneReferences.head.forward * 3.0f;
        }
        else
        {
            targetPosition = _Kid.Controller.GetAttentionTarget().position;
        }
        _LookTarget.position = Vector3.Lerp( _LookTarget.position, targetPosition, dampAmount );

        // right hand IK target
        if( _Kid.Controller.HasPointTarget() && !_Kid.Controller.IsPointingWithLeftHand() && _Kid.Controller.IsPointing() )
        {
            targetPosition = _Kid.Controller.GetPointTarget().position;
        }
        else
        {
            targetPosition = _BoneReferences.rightHand.position;
        }
        _RightHandTarget.position = Vector3.Lerp( _RightHandTarget.position, targetPosition, dampAmount );

        // left hand IK target
        if( _Kid.Controller.HasPointTarget() && _Kid.Controller.IsPointingWithLeftHand() && _Kid.Controller.IsPointing() )
        {
            targetPosition = _Kid.Controller.GetPointTarget().position;
        }
        else
        {
            targetPosition = _BoneReferences.leftHand.position;
        }
        _LeftHandTarget.position = Vector3.Lerp( _LeftHandTarget.position, targetPosition, dampAmount );
    }

    /// <summary>
    /// Look eases at rate 7 and hands at rate 3. At 60 fps the look weight goes from 0 to about
    /// 0.117 in one frame.
    /// </summary>
    void LerpLookAtWeight( float targetWeight )
    {
        SetLookAtWeight( Mathf.Lerp( _lastLookAtWeight, targetWeight, Time.deltaTime * 7 ) );
    }

    void LerpRightHandWeight( float targetWeight )
    {
        SetRightHandWeight( Mathf.Lerp( _lastRightHandWeight, targetWeight, Time.deltaTime * 3 ) );
    }

    void LerpLeftHandWeight( float targetWeight )
    {
        SetLeftHandWeight( Mathf.Lerp( _lastLeftHandWeight, targetWeight, Time.deltaTime * 3 ) );
    }

    void SetLookAtPosition( Vector3 targetPosition, bool lerp = false )
    {
        _lookAtPosition = lerp ? Vector3.Lerp( _lastLookAtPosition, targetPosition, Time.deltaTime ) : targetPosition;
        _Animator.SetLookAtPosition( _lookAtPosition );
        _lastLookAtPosition = _lookAtPosition;
    }

    /// <summary>
    /// Body and head weights are read on every call, so SetBodyWeight and SetHeadWeight take effect
    /// on the next IK pass.
    /// </summary>
    void SetLookAtWeight( float lookAtWeight )
    {
        _lookAtWeight = lookAtWeight;
        _Animator.SetLookAtWeight( _lookAtWeight, _bodyWeight, _headWeight );
        _lastLookAtWeight = _lookAtWeight;
    }

    void SetRightHandWeight( float weight )
    {
        _rightHandWeight = weight;
        _Animator.SetIKPositionWeight( AvatarIKGoal.RightHand, weight );
        _lastRightHandWeight = _rightHandWeight;
    }

    void SetLeftHandWeight( float weight )
    {
        _leftHandWeight = weight;
        _Animator.SetIKPositionWeight( AvatarIKGoal.LeftHand, weight );
        _lastLeftHandWeight = _leftHandWeight;
    }

    public bool IsFacingPlayer()
    {
		return _facingPlayer;
	}

    void ApplyRightHandIK()
    {
        // Only position is driven; no rotation goal or weight is set for the hands.
        _Animator.SetIKPosition( AvatarIKGoal.RightHand, _RightHandTarget.position );
    }

    void ApplyLeftHandIK()
    {
        _Animator.SetIKPosition( AvatarIKGoal.LeftHand, _LeftHandTarget.position );
    }

    public void ToggleCheckPlayerPosition(bool val)
    {
        _checkPlayerPosition = val;
    }

    public void SetHeadWeight(float val)
    {
        _headWeight = val;
    }

    public void SetBodyWeight(float val)
    {
        _bodyWeight = val;
    }

    public float GetBodyWeight()
    {
        return _bodyWeight;
    }

    /// <summary>
    /// Restores the values captured in Awake, not the serialized defaults at any later time.
    /// </summary>
    public void ResetBodyAndHeadWeights()
    {
        SetHeadWeight(_defaultHeadWeight);
        SetBodyWeight(_defaultBodyWeight);
    }

    void OnDrawGizmos() 
	{
		// The targets exist only after Awake at runtime, so drawing is skipped in edit mode.
		if( !Application.isPlaying ) return;

        if( drawIKGizmos )
        {
            Gizmos.color = Color.magenta;
            Gizmos.DrawCube( _LookTarget.position, Vector3.one * 0.1f );
            Gizmos.DrawCube( _RightHandTarget.position, Vector3.one * 0.1f );
            Gizmos.DrawCube( _LeftHandTarget.position, Vector3.one * 0.1f );
        }
    }
}
