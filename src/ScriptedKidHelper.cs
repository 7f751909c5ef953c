/*
 * Gives scene events single-call methods that forward to Kid.instance, its Controller and its
 * Anim. It keeps no state, and every call looks up Kid.instance when it runs. Turns run as
 * coroutines on this helper, so disabling or destroying this object stops them.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using PrineVia;

public class ScriptedKidHelper : MonoBehaviour
{
	#region KidController Functions

	public void SetCanLookAtPlayer( bool val )
    {
        Kid.instance.Controller.SetCanLookAtPlayer( val );
	}

    public void SetCanControl( bool val )
    {
        Kid.instance.SetCanControl( val );
    }

    public void SetDestinationTransform( Transform destination )
    {
        Kid.instance.Controller.SetDestinationTransform( destination, false, 0.2f );
	}

    /// <summary>
    /// Same call as SetDestinationTransform, but with the orient flag set to true.
    /// </summary>
    public void SetDestinationTransformAndOrient( Transform destination )
    {
        Kid.instance.Controller.SetDestinationTransform( destination, true, 0.2f );
	}

    public void ClearDestinationTransform()
    {
        // Also hides the reticle nav arrow before giving a null destination.
        ReticleKidNavArrow.instance.DeactivateNavArrow();
        Kid.instance.Controller.SetDestinationTransform( null, false, 0.2f );
	}
    
	public void SetPlayerAsAttentionTarget( )
    {
        // Uses the camera rig's center as the player's position.
        Kid.instance.Controller.SetAttentionTarget( TBCameraRig.instance.GetTBCenter(), true, true );
    }

    public void ClearAttentionTarget()
    {
        Kid.instance.Controller.SetAttentionTarget( null, true, true );
	}

    public void RotateTowardPlayer()
    {
        // The direction is flattened onto the horizontal plane, so the kid only turns about the
        // vertical axis.
        StartCoroutine( Kid.instance.Controller.TurnToFaceRoot( Vector3.ProjectOnPlane( TBCameraRig.instance.GetTBCenter().position - Kid.instance.transform.position, Vector3.up ) ) );
    }

    public void PlayAnimation( string animName )
    {
        Kid.instance.Anim.PlayAnimation( animName );
	}

	#endregion

	#region Misc Functions

	public void RotateTowardsTarget( Transform target )
    {
        StartCoroutine( Kid.instance.Controller.TurnToFaceRoot( Vector3.ProjectOnPlane( target.position - Kid.instance.transform.position, Vector3.up ) ) );
    }

	public void ToggleCharacterController( bool on )
    {
        Kid.instance.Controller.ToggleCharacterController( on );
	}

    public void ToggleAttentionEnabled( bool enabled )
    {
        Kid.instance.Controller.SetAttentionEnabled( enabled );
    }

	public void SetAnimatorToNormalUpdate()
	{
		// Switches the Animator to per-frame Update timing instead of physics-step timing.
		Kid.instance.Anim.GetAnimator().updateMode = AnimatorUpdateMode.Normal;
	}

	public void OverwriteKidTransform()
	{
		Kid.instance.OverwriteTransformWithHips();
		// After the root moves to the hips, the audio actor is pointed at the kid's transform.
		Kid.instance.Anim.GetAudioActor().transform = Kid.instance.transform;
	}

    public void SetCanBeParentedToGround( bool val )
    {
        Kid.instance.Controller.SetCanBeParentedToGround( val );
    }

    public void SetAttentionTarget( Transform target )
	{
		Kid.instance.Controller.SetAttentionTarget( target, true, true );
	}

    public void CallDog()
    {
        Kid.instance.Anim.GetAudioActor().PlayClip( string.Empty, false, true, 1, 1 );
	}

    #endregion

    #region Animation

    public void SetAwed( bool on )
    {
        Kid.instance.Anim.SetAwed( on );
    }

    #endregion
}
