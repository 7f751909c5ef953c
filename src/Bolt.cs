using UnityEngine;
using PrineVia;

/// <summary>
/// A bolt the player grabs with the reticle, drops into a KidBoltSlot and twists in by rolling
/// the controller.
/// </summary>
public class Bolt : MonoBehaviour
{
	private KidBoltSlot _slot;
	private float _lastRoll;

	public bool IsGrabbedByPlayer()
	{
		return ReticleManager.instance.GetSelectedObject() == gameObject;
	}

	public bool IsPlacedInSlot()
	{
		return _slot != null;
	}

	void OnTriggerEnter(Collider other)
	{
		KidBoltSlot slot = other.GetComponent<KidBoltSlot>();
		if (slot != null && _slot == null)
		{
			_slot = slot;
			slot.PlaceBolt(this);
		}
	}

	void Update()
	{
		float roll = TBDaydreamController.GetRotation().eulerAngles.z;
		if (_slot != null && IsGrabbedByPlayer())
		{
			_slot.Twist(Mathf.DeltaAngle(_lastRoll, roll));
		}
		_lastRoll = roll;
	}
}
