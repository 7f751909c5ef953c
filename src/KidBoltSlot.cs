using UnityEngine;

/// <summary>
/// A slot a bolt is put into and then twisted home by the player.
/// </summary>
public class KidBoltSlot : MonoBehaviour
{
	[Tooltip("Degrees the bolt must be twisted to sit home.")]
	public float requiredTwist = 360f;

	private Bolt _bolt;
	private float _twist;

	/// <summary>
	/// Seats the bolt at the slot's pose.
	/// </summary>
	public void PlaceBolt(Bolt bolt)
	{
		_bolt = bolt;
		bolt.transform.position = transform.position;
		bolt.transform.rotation = transform.rotation;
	}

	/// <summary>
	/// Turns the seated bolt about the slot's axis; either direction counts.
	/// </summary>
	public void Twist(float degrees)
	{
		if (IsComplete())
		{
			return;
		}
		_bolt.transform.Rotate(Vector3.forward, degrees, Space.Self);
		_twist += Mathf.Abs(degrees);
	}

	public bool IsComplete()
	{
		return _twist >= requiredTwist;
	}
}
