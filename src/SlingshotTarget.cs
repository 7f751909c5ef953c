using UnityEngine;

/// <summary>
/// Something to shoot at with the slingshot; counts its hits.
/// </summary>
public class SlingshotTarget : MonoBehaviour
{
	private int _hitCount;

	public void Hit()
	{
		_hitCount++;
	}

	public int GetHitCount()
	{
		return _hitCount;
	}
}
