/*
 * Plays surface-specific foley for the kid's movement. Each handler asks the kid's controller for
 * the relevant object (current ground, last known ground, climbing object or ladder), stores it in
 * _floorObject or _climbObject, and runs it through a chain of tag checks that picks one of five
 * surface clips. An object carrying none of the surface tags plays nothing. The Animator's
 * movement-speed float, split at 0.9, chooses between walk and run clips. Climb scuffs and hits
 * play no clip here; they are forwarded to the static OnClimbScuff and OnClimbHit delegates with
 * the current climbing object.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
public class KidFootstepSounds : MonoBehaviour
{
	/// <summary>
	/// Subscribers receive the kid's current climbing object as the surface.
	/// </summary>
	public delegate void OnClimbScuffEvent(GameObject surface);

	/// <summary>
	/// Filled by the downward raycast in OnClimbStep, where its collider becomes the fallback
	/// surface.
	/// </summary>
	private RaycastHit _hit;
	/// <summary>
	/// Shared between the handler that sets it and the Play methods that read it. PlayLandingSound,
	/// PlayHighLandStep and PlayNarrowGroundStepSound do not refresh it, so they use whatever the
	/// last step, climb, land or run-stop handler stored.
	/// </summary>
	private GameObject _floorObject;
	private GameObject _climbObject;
	private float _speed;
	private Animator _animator;
	/// <summary>
	/// Static, so a subscriber hears events from every instance; each invocation is guarded by a
	/// null check, so with no subscribers nothing happens.
	/// </summary>
	public static OnClimbScuffEvent OnClimbScuff;
	public static OnClimbScuffEvent OnClimbHit;


	/// <summary>
	/// Compared with CompareTag, so each string must match a tag defined in the project's tag list.
	/// </summary>
	private string _surfaceTagGrass = "SurfaceGrass";
	private string _surfaceTagRock = "SurfaceRock";
	private string _surfaceTagDirt = "SurfaceDirt";
	private string _surfaceTagWood = "SurfaceWood";
	private string _surfaceTagMetal = "SurfaceMetal";



	//walk
	private readonly string _walkGrass = "pc_foley_fs_walk_grass";
	/// <summary>
	/// Names passed to MasterAudio as sound groups; each movement family below repeats the same
	/// five surfaces that match the five tags.
	/// </summary>
	private readonly string _walkWood = "pc_foley_fs_walk_wood";
	private readonly string _walkMetal = "pc_foley_fs_walk_metal";
	private readonly string _walkDirt = "pc_foley_fs_walk_dirt";
	private readonly string _walkRock = "pc_foley_fs_walk_stone";

	//run
	private readonly string _runGrass = "pc_foley_fs_run_grass";
	private readonly string _runWood = "pc_foley_fs_run_wood";
	private readonly string _runMetal = "pc_foley_fs_run_metal";
	private readonly string _runDirt = "pc_foley_fs_run_dirt";
	private readonly string _runRock = "pc_foley_fs_run_stone";

	//runStop
	private readonly string _runStopGrass = "pc_foley_fs_runStop_grass";
	private readonly string _runStopWood = "pc_foley_fs_runStop_wood";
	private readonly string _runStopMetal = "pc_foley_fs_runStop_metal";
	private readonly string _runStopDirt = "pc_foley_fs_runStop_dirt";
	private readonly string _runStopRock = "pc_foley_fs_runStop_stone";

	//land jump
	private readonly string _jumpLandGrass = "pc_foley_fs_jumpLand_grass";
	private readonly string _jumpLandWood = "pc_foley_fs_jumpLand_wood";
	private readonly string _jumpLandMetal = "pc_foley_fs_jumpLand_metal";
	private readonly string _jumpLandDirt = "pc_foley_fs_jumpLand_dirt";
	private readonly string _jumpLandRock = "pc_foley_fs_jumpLand_stone";

	//land big jump
	private readonly string _jumpLandBigGrass = "pc_foley_fs_jumpLandBig_grass";
	private readonly string _jumpLandBigWood = "pc_foley_fs_jumpLandBig_wood";
	private readonly string _jumpLandBigMetal = "pc_foley_fs_jumpLandBig_metal";
	private readonly string _jumpLandBigDirt = "pc_foley_fs_jumpLandBig_dirt";
	private readonly string _jumpLandBigRock = "pc_foley_fs_jumpLandBig_stone";

	//jump
	private readonly string _jumpGrass = "pc_foley_fs_jump_grass";
	private readonly string _jumpWood = "pc_foley_fs_jump_wood";
	private readonly string _jumpMetal = "pc_foley_fs_jump_metal";
	private readonly string _jumpDirt = "pc_foley_fs_jump_dirt";
	private readonly string _jumpRock = "pc_foley_fs_jump_stone";

	/// <summary>
	/// Ladders have only wood and metal clips, so a ladder with any other tag stays silent.
	/// </summary>
	private readonly string _ladderWood = "pc_foley_fs_ladder_wood";
	private readonly string _ladderMetal = "pc_foley_fs_ladder_metal";

	private void Start ()
	{
		// The step handlers read the speed float from this Animator, so they must not run before
		// Start has stored it.
		_animator = GetComponent<Animator> ();
	}

	private void OnWalkStep ()
	{
		_speed = _animator.GetFloat (KidAnimHashIDs.hMovementSpeedFloat);
		// Example: speed 0.5 plays a walk step; 0.9 or more returns here and is left to OnRunStep,
		// so walk and run events on a blended animation never both sound.
		if (_speed >= 0.9f) { return; }

		if (Kid.instance.Controller.IsGrounded ()) {
			_floorObject = Kid.instance.Controller.GetCurrentGroundObject ();
			PlayWalkStep ();
		}
	}

	private void OnRunStep ()
	{
		_speed = _animator.GetFloat (KidAnimHashIDs.hMovementSpeedFloat);
		// Mirror of the walk check: anything below 0.9 belongs to OnWalkStep.
		if (_speed < 0.9f) { return; }

		if (Kid.instance.Controller.IsGrounded ()) {
			_floorObject = Kid.instance.Controller.GetCurrentGroundObject ();
			PlayRunStep ();
		}
	}

	private void OnUnknownStep ()
	{
		// Chooses the clip itself with the same split, e.g. 0.95 plays a run step and 0.4 a walk
		// step.
		_speed = _animator.GetFloat (KidAnimHashIDs.hMovementSpeedFloat);

		// A step event while airborne plays nothing.
		if (Kid.instance.Controller.IsGrounded ()) {
			_floorObject = Kid.instance.Controller.GetCurrentGroundObject ();
			if (_speed < 0.9f) {
				PlayWalkStep ();
			} else {
				PlayRunStep ();
			}
		}
	}

	private void OnClimbStep ()
	{
		// The raycast gates the sound. The surface comes from the controller's ground object, or
		// from _hit while the controller reports none.
		if(Physics.Raycast (transform.position, Vector3.down, out _hit)){
			_floorObject = Kid.instance.Controller.GetCurrentGroundObject ();
			if(!_floorObject){
				_floorObject = _hit.collider.gameObject;
			}
			// Climb steps reuse the walk clips at full volume.
			PlayWalkStep ();
		}
	}

	public void OnLand ()
	{
		if (Kid.instance.Controller.IsGrounded ()) {
			_floorObject = Kid.instance.Controller.GetCurrentGroundObject ();
			PlayLandStep ();
		}
	}

	/// <summary>
	/// volume defaults to 1; PlayNarrowGroundStepSound passes 0.5. A GameObject has exactly one
	/// tag, so at most one branch of the chain can match.
	/// </summary>
	private void PlayWalkStep (float volume = 1)
	{
		if (IsSurfaceGrass (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_walkGrass, transform, volume);
			
		} else if (IsSurfaceWood (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_walkWood, transform, volume);
			
		} else if (IsSurfaceDirt (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_walkDirt, transform, volume);
			
		} else if (IsSurfaceRock (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_walkRock, transform, volume);
			
		} else if (IsSurfaceMetal (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_walkMetal, transform, volume);
			
		}
	}

	private void PlayRunStep (float volume = 1)
	{
		if (IsSurfaceGrass (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_runGrass, transform, volume);
			
		} else if (IsSurfaceWood (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_runWood, transform, 	volume);
			
		} else if (IsSurfaceDirt (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_runDirt, transform, volume);
			
		} else if (IsSurfaceRock (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_runRock, transform, volume);
			
		} else if (IsSurfaceMetal (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_runMetal, transform, volume);
			
		}
	}

	/// <summary>
	/// Same clips as PlayLandingSound; this one is reached through OnLand, which refreshes
	/// _floorObject first.
	/// </summary>
	private void PlayLandStep ()
	{
		if (IsSurfaceGrass (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandGrass, transform);
			
		} else if (IsSurfaceWood (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandWood, transform);
			
		} else if (IsSurfaceDirt (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandDirt, transform);
			
		} else if (IsSurfaceRock (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandRock, transform);
			
		} else if (IsSurfaceMetal (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandMetal, transform);
			
		}
	}

	/// <summary>
	/// Big-landing clips chosen from the stored _floorObject.
	/// </summary>
	private void PlayHighLandStep ()
	{
		if (IsSurfaceGrass (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandBigGrass, transform);
			
		} else if (IsSurfaceWood (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandBigWood, transform);
			
		} else if (IsSurfaceDirt (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandBigDirt, transform);
			
		} else if (IsSurfaceRock (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandBigRock, transform);
			
		} else if (IsSurfaceMetal (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandBigMetal, transform);
			
		}
	}

	private void PlayJumpSound ()
	{
		// Uses the last known ground object, not the current one, and is silent when there is
		// none; the getter is called again for each tag check.
		if(!Kid.instance.Controller.GetLastKnownGroundObject ()){return;}

		if (IsSurfaceGrass (Kid.instance.Controller.GetLastKnownGroundObject ())) {
			MasterAudio.PlaySound3DAtTransform (_jumpGrass, transform);
			
		}else if (IsSurfaceWood (Kid.instance.Controller.GetLastKnownGroundObject ())) {
			MasterAudio.PlaySound3DAtTransform (_jumpWood, transform);
			
		}else if (IsSurfaceDirt (Kid.instance.Controller.GetLastKnownGroundObject ())) {
			MasterAudio.PlaySound3DAtTransform (_jumpDirt, transform);
			
		}else if (IsSurfaceRock (Kid.instance.Controller.GetLastKnownGroundObject ())) {
			MasterAudio.PlaySound3DAtTransform (_jumpRock, transform);
			
		}else if (IsSurfaceMetal (Kid.instance.Controller.GetLastKnownGroundObject ())) {
			MasterAudio.PlaySound3DAtTransform (_jumpMetal, transform);
			
		}
	}

	private void PlayLedgeGrabSound ()
	{
		// A ledge grab reuses the run-stop clips, chosen by the surface being climbed.
		if(!Kid.instance.Controller.GetCurrentClimbingObject ()){return;}

		_climbObject = Kid.instance.Controller.GetCurrentClimbingObject ();

		if (IsSurfaceGrass (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_runStopGrass, transform);
			
		} else if (IsSurfaceWood (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_runStopWood, transform);
			
		} else if (IsSurfaceDirt (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_runStopDirt, transform);
			
		} else if (IsSurfaceRock (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_runStopRock, transform);
			
		} else if (IsSurfaceMetal (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_runStopMetal, transform);
			
		}
	}

	private void PlayNarrowGroundStepSound ()
	{
		_speed = _animator.GetFloat (KidAnimHashIDs.hMovementSpeedFloat);
		// Speed at or below 0.1 counts as standing: 0.05 plays nothing, 0.3 plays the walk clip at
		// half volume on the stored _floorObject.
		if (_speed <= 0.1f) { return; }

		PlayWalkStep (0.5f);
	}

	private void PlayLedgeHitSound ()
	{
		// Passes the climbing object, as the controller returns it, to whatever is subscribed.
		if(OnClimbHit != null){
			OnClimbHit (Kid.instance.Controller.GetCurrentClimbingObject ());
		}
	}

	private void PlayScuffSound ()
	{
		if (OnClimbScuff != null){
			OnClimbScuff (Kid.instance.Controller.GetCurrentClimbingObject ());
		}
	}

	private void PlayHopLandingSound ()
	{
		// Hop landings use the big-landing clips, chosen by the climbing surface rather than the
		// floor.
		if(!Kid.instance.Controller.GetCurrentClimbingObject ()){return;}
		_climbObject = Kid.instance.Controller.GetCurrentClimbingObject ();

		if (IsSurfaceGrass (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandBigGrass, transform);
			
		}else if (IsSurfaceWood (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandBigWood, transform);
			
		}else if (IsSurfaceDirt (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandBigDirt, transform);
			
		}else if (IsSurfaceRock (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandBigRock, transform);
			
		}else if (IsSurfaceMetal (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandBigMetal, transform);
		}
	}

	/// <summary>
	/// Public entry that plays the normal landing clip for the stored _floorObject without checking
	/// IsGrounded.
	/// </summary>
	public void PlayLandingSound ()
	{
		if (IsSurfaceGrass (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandGrass, transform);
			
		} else if (IsSurfaceWood (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandWood, transform);
			
		} else if (IsSurfaceDirt (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandDirt, transform);
			
		} else if (IsSurfaceRock (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandRock, transform);
			
		} else if (IsSurfaceMetal (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_jumpLandMetal, transform);
		}
	}

	private void PlayLedgeStepSound ()
	{
		// Ledge steps play the walk clips for the surface being climbed.
		if(!Kid.instance.Controller.GetCurrentClimbingObject ()){return;}
		_climbObject = Kid.instance.Controller.GetCurrentClimbingObject ();

		if (IsSurfaceGrass (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_walkGrass, transform);

		}else if (IsSurfaceWood (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_walkWood, transform);

		}else if (IsSurfaceDirt (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_walkDirt, transform);

		}else if (IsSurfaceRock (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_walkRock, transform);

		}else if (IsSurfaceMetal (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_walkMetal, transform);

		}
	}

	private void PlayRunStopSound ()
	{
		// Unlike the step handlers, this checks for a ground object instead of IsGrounded and
		// refreshes _floorObject from it.
		if(!Kid.instance.Controller.GetCurrentGroundObject ()){return;}
		_floorObject = Kid.instance.Controller.GetCurrentGroundObject ();

		if (IsSurfaceGrass (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_runStopGrass, transform);
			
		} else if (IsSurfaceWood (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_runStopWood, transform);
			
		} else if (IsSurfaceDirt (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_runStopDirt, transform);
			
		} else if (IsSurfaceRock (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_runStopRock, transform);
			
		} else if (IsSurfaceMetal (_floorObject)) {
			MasterAudio.PlaySound3DAtTransform (_runStopMetal, transform);
			
		}
	}

	private void PlayLadderStepSound ()
	{
		// A null ladder means the kid is not on one, so there is nothing to sound.
		if(Kid.instance.Controller.currentLadder == null){return;}
		_climbObject = Kid.instance.Controller.currentLadder.gameObject;

		if (IsSurfaceWood (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_ladderWood, transform);

		}else if (IsSurfaceMetal (_climbObject)) {
			MasterAudio.PlaySound3DAtTransform (_ladderMetal, transform);

		}
	}

	private void PlayCrouchSound ()
	{
		// Crouching reuses the jump clip picked from the last known ground object.
		PlayJumpSound ();
	}

	/// <summary>
	/// Each helper is a single CompareTag on the given object.
	/// </summary>
	private bool IsSurfaceGrass (GameObject go)
	{
		return go.CompareTag (_surfaceTagGrass);
	}

	private bool IsSurfaceWood (GameObject go)
	{
		return go.CompareTag (_surfaceTagWood);
	}

	private bool IsSurfaceMetal (GameObject go)
	{
		return go.CompareTag (_surfaceTagMetal);
	}

	private bool IsSurfaceDirt (GameObject go)
	{
		return go.CompareTag (_surfaceTagDirt);
	}
	private bool IsSurfaceRock (GameObject go)
	{
		return go.CompareTag (_surfaceTagRock);
	}
}
