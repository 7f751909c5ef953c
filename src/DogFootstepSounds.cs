/*
 * Plays surface-dependent dog foley through MasterAudio. Each method gets a ground or climbing
 * object from the parent's NPCController and compares its tag with five surface tags. It then
 * plays the sound group that matches; any other tag plays nothing. Start must run before the event
 * methods, because they all use the cached controller. Walk and run steps play at this transform,
 * and jump and landing sounds play at Dog.instance's transform.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class DogFootstepSounds : MonoBehaviour
{
	private RaycastHit _hit;
	/// <summary>
	/// Shared between calls. OnLand and OnClimbStep store the current ground here. PlayLandStep and
	/// PlayLandingSound read it without refreshing it, so PlayLandingSound uses the last stored
	/// value, which is null until one of those has run.
	/// </summary>
	private GameObject _floorObject;
	/// <summary>
	/// Written only by PlayHopLandingSound, just before it is checked.
	/// </summary>
	private GameObject _climbObject;

	private float _speed;
	private Animator _animator;
	private NPCController _dogController;

	/// <summary>
	/// CompareTag needs an exact match, so these must equal the tag names set on the scene objects.
	/// </summary>
	private string _surfaceTagGrass = "SurfaceGrass";
	private string _surfaceTagRock = "SurfaceRock";
	private string _surfaceTagDirt = "SurfaceDirt";
	private string _surfaceTagWood = "SurfaceWood";
	private string _surfaceTagMetal = "SurfaceMetal";

	/// <summary>
	/// MasterAudio sound group names. Walk steps play at the caller's volume, which defaults to 1.
	/// </summary>
	private readonly string _walkGrass = "pc_foley_fs_walk_grass";
	private readonly string _walkWood = "pc_foley_fs_walk_wood";
	private readonly string _walkMetal = "pc_foley_fs_walk_metal";
	private readonly string _walkDirt = "pc_foley_fs_walk_dirt";
	private readonly string _walkRock = "pc_foley_fs_walk_stone";

	/// <summary>
	/// Run steps always play at volume 0.5.
	/// </summary>
	private readonly string _runGrass = "pc_foley_fs_run_grass";
	private readonly string _runWood = "pc_foley_fs_run_wood";
	private readonly string _runMetal = "pc_foley_fs_run_metal";
	private readonly string _runDirt = "pc_foley_fs_run_dirt";
	private readonly string _runRock = "pc_foley_fs_run_stone";

	private readonly string _runStopGrass = "pc_foley_fs_runStop_grass";
	private readonly string _runStopWood = "pc_foley_fs_runStop_wood";
	private readonly string _runStopMetal = "pc_foley_fs_runStop_metal";
	private readonly string _runStopDirt = "pc_foley_fs_runStop_dirt";
	private readonly string _runStopRock = "pc_foley_fs_runStop_stone";

	/// <summary>
	/// Used by both PlayLandStep (volume 0.5) and PlayLandingSound (volume 1.0).
	/// </summary>
	private readonly string _jumpLandGrass = "pc_foley_fs_jumpLand_grass";
	private readonly string _jumpLandWood = "pc_foley_fs_jumpLand_wood";
	private readonly string _jumpLandMetal = "pc_foley_fs_jumpLand_metal";
	private readonly string _jumpLandDirt = "pc_foley_fs_jumpLand_dirt";
	private readonly string _jumpLandRock = "pc_foley_fs_jumpLand_stone";

	/// <summary>
	/// Played only by PlayHopLandingSound, which picks the variant from the climbing object's tag.
	/// </summary>
	private readonly string _jumpLandBigGrass = "pc_foley_fs_jumpLandBig_grass";
	private readonly string _jumpLandBigWood = "pc_foley_fs_jumpLandBig_wood";
	private readonly string _jumpLandBigMetal = "pc_foley_fs_jumpLandBig_metal";
	private readonly string _jumpLandBigDirt = "pc_foley_fs_jumpLandBig_dirt";
	private readonly string _jumpLandBigRock = "pc_foley_fs_jumpLandBig_stone";

/// <summary>
/// Picked from the controller's last known ground object, not its current one.
/// </summary>
private readonly string _jumpGrass = "pc_foley_fs_jump_grass";
	private readonly string _jumpWood = "pc_foley_fs_jump_wood";
	private readonly string _jumpMetal = "pc_foley_fs_jump_metal";
	private readonly string _jumpDirt = "pc_foley_fs_jump_dirt";
	private readonly string _jumpRock = "pc_foley_fs_jump_stone";

	private readonly string _ladderWood = "pc_foley_fs_ladder_wood";
	private readonly string _ladderMetal = "pc_foley_fs_ladder_metal";
	
	// Unity methods
	void Start() 
	{	
		_animator = GetComponent<Animator>();
		// Throws if this object has no parent, and later calls fail if the parent lacks an
		// NPCController.
		_dogController = transform.parent.GetComponent<NPCController>();
	}

	void OnClimbStep()
	{
		// The downward ray has no length limit. It only decides whether a step plays, and the
		// surface itself comes from the controller, not from the hit.
		if(Physics.Raycast(transform.position, Vector3.down, out _hit))
		{
			_floorObject = _dogController.GetCurrentGroundObject();
			PlayWalkStep();
		}
	}
	
	// Animation Events methods
	public void OnLand()
	{
		// A landing sound plays only when the controller reports it is grounded. The ground object
		// is stored so that PlayLandingSound can reuse it later.
		if(_dogController.IsGrounded())
		{
			_floorObject = _dogController.GetCurrentGroundObject();
			PlayLandStep();
		}
	}
	
	// Private methods
	private void PlayWalkStep(float volume = 1.0f)
	{
		// Looked up again on every call, so a walk step always reflects the current ground.
		_floorObject = _dogController.GetCurrentGroundObject();
		
		// With no ground object, the step is silent.
		if(_floorObject == null)
			return;
		
		// A GameObject has one tag, so at most one branch matches. For example, ground tagged
		// "SurfaceMetal" fails the first four checks and plays _walkMetal, while "Untagged" plays
		// nothing.
		if(IsSurfaceGrass(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_walkGrass, transform, volume);
		}
		else if(IsSurfaceWood(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_walkWood, transform, volume);
		}
		else if(IsSurfaceDirt(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_walkDirt, transform, volume);
		}
		else if(IsSurfaceRock(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_walkRock, transform, volume);
		}
		else if(IsSurfaceMetal(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_walkMetal, transform, volume);
		}
	}
	
	private void PlayRunStep()
	{
		_floorObject = _dogController.GetCurrentGroundObject();
		
		if(_floorObject == null)
			return;
		
		if(IsSurfaceGrass(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_runGrass, transform, 0.5f);
		}
		else if(IsSurfaceWood(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_runWood, transform, 0.5f);
		}
		else if(IsSurfaceDirt(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_runDirt, transform, 0.5f);
		}
		else if(IsSurfaceRock(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_runRock, transform, 0.5f);
		}
		else if(IsSurfaceMetal(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_runMetal, transform, 0.5f);
		}
	}
	
	private void PlayLandStep()
	{
		// Does not refresh the ground object, so it relies on OnLand having just stored it.
		if(_floorObject == null)
			return;

		if(IsSurfaceGrass(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpLandGrass, Dog.instance.transform, 0.5f);
		}
		else if(IsSurfaceWood(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpLandWood, Dog.instance.transform, 0.5f);
		}
		else if(IsSurfaceDirt(_floorObject))
		{
				MasterAudio.PlaySound3DAtTransform(_jumpLandDirt, Dog.instance.transform, 0.5f);
		}
		else if(IsSurfaceRock(_floorObject))
		{
				MasterAudio.PlaySound3DAtTransform(_jumpLandRock, Dog.instance.transform, 0.5f);
		}
		else if(IsSurfaceMetal(_floorObject))
		{
				MasterAudio.PlaySound3DAtTransform(_jumpLandMetal, Dog.instance.transform, 0.5f);
		}
	}

	private void PlayJumpSound()
	{
		// The UnityEngine.Object bool conversion is false for both null and destroyed objects. The
		// getter is then called again for each tag check.
		if(!_dogController.GetLastKnownGroundObject())
			return;

		if(IsSurfaceGrass(_dogController.GetLastKnownGroundObject()))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpGrass, Dog.instance.transform, 0.5f);
		}
		else if(IsSurfaceWood(_dogController.GetLastKnownGroundObject()))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpWood, Dog.instance.transform, 0.5f);
		}
		else if(IsSurfaceDirt(_dogController.GetLastKnownGroundObject()))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpDirt, Dog.instance.transform, 0.5f);
		}
		else if(IsSurfaceRock(_dogController.GetLastKnownGroundObject()))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpRock, Dog.instance.transform, 0.5f);
		}
		else if(IsSurfaceMetal(_dogController.GetLastKnownGroundObject()))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpMetal, Dog.instance.transform, 0.5f);
		}
	}

	private void PlayHopLandingSound()
	{		
		// The climbing object replaces the ground object here, so a hop uses the tag of the object
		// being climbed.
		_climbObject = _dogController.GetCurrentClimbingObject();

		if(!_climbObject)
			return;	

		if(IsSurfaceGrass(_climbObject))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpLandBigGrass, Dog.instance.transform, 1.0f);
		}
		else if(IsSurfaceWood(_climbObject))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpLandBigWood, Dog.instance.transform, 1.0f);
		}
		else if(IsSurfaceDirt(_climbObject))
		{
				MasterAudio.PlaySound3DAtTransform(_jumpLandBigDirt, Dog.instance.transform, 1.0f);
		}
		else if(IsSurfaceRock(_climbObject))
		{
				MasterAudio.PlaySound3DAtTransform(_jumpLandBigRock, Dog.instance.transform, 1.0f);
		}
		else if(IsSurfaceMetal(_climbObject))
		{
				MasterAudio.PlaySound3DAtTransform(_jumpLandBigMetal, Dog.instance.transform, 1.0f);
		}
	}
	
	/// <summary>
	/// Same sounds as PlayLandStep but at full volume. It uses the stored _floorObject from the
	/// last OnLand or OnClimbStep.
	/// </summary>
	public void PlayLandingSound()
	{
		if(_floorObject == null)
			return;
		
		if(IsSurfaceGrass(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpLandGrass, Dog.instance.transform, 1.0f);
		}
		else if(IsSurfaceWood(_floorObject))
		{
			MasterAudio.PlaySound3DAtTransform(_jumpLandWood, Dog.instance.transform, 1.0f);
		}
		else if(IsSurfaceDirt(_floorObject))
		{
				MasterAudio.PlaySound3DAtTransform(_jumpLandDirt, Dog.instance.transform, 1.0f);
		}
		else if(IsSurfaceRock(_floorObject))
		{
				MasterAudio.PlaySound3DAtTransform(_jumpLandRock, Dog.instance.transform, 1.0f);
		}
		else if(IsSurfaceMetal(_floorObject))
		{
				MasterAudio.PlaySound3DAtTransform(_jumpLandMetal, Dog.instance.transform, 1.0f);
		}
	}

	/// <summary>
	/// The tag check throws a NullReferenceException on a null object, so every caller checks for
	/// null first.
	/// </summary>
	private bool IsSurfaceGrass(GameObject go)
	{
		return go.CompareTag(_surfaceTagGrass);
	}

	private bool IsSurfaceWood(GameObject go)
	{
		return go.CompareTag(_surfaceTagWood);
	}
	
	private bool IsSurfaceMetal(GameObject go)
	{
		return go.CompareTag(_surfaceTagMetal);
	}
	
	private bool IsSurfaceDirt(GameObject go)
	{
		return go.CompareTag(_surfaceTagDirt);
	}
	
	private bool IsSurfaceRock(GameObject go)
	{
		return go.CompareTag(_surfaceTagRock);
	}
}
