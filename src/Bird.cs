using UnityEngine;

/// <summary>
/// Base of the birds: holds the legacy animation driver and flies away when told.
/// </summary>
public class Bird : MonoBehaviour
{
	[Tooltip("Wandering birds idle on the ground; the others idle perched.")]
	public bool canWander;

	protected BirdLegacyAnim _BirdLegacyAnim;

	protected virtual void Awake()
	{
		_BirdLegacyAnim = GetComponent<BirdLegacyAnim>();
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}

	/// <summary>
	/// Plays the fly-away clips in sequence; the clips carry the bird out of the scene.
	/// </summary>
	public virtual void FlyAway()
	{
		_BirdLegacyAnim.SetState(BirdLegacyAnim.BirdState.Fly);
	}
}
