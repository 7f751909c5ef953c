using UnityEngine;
using PrineVia;

/// <summary>
/// The imaginary slingshot: holding the click button pulls it back and charges it, releasing
/// fires along the pointer. A target hit counts the hit; everything near the impact is told with
/// the OnSlingshotHitNearby message.
/// </summary>
public class SlingshotImaginaryItem : ImaginaryItem
{
	public float chargeTime = 1f;
	public float range = 30f;
	public float nearbyRadius = 2f;
	public LayerMask hitMask = ~0;

	private SlingshotAnim _SlingshotAnim;
	private float _charge;
	private bool _pulling;
	private RaycastHit _hit;

	void Awake()
	{
		_SlingshotAnim = GetComponentInChildren<SlingshotAnim>();
	}

	void Update()
	{
		if (TBDaydreamController.GetButtonDown(TBAVRInputType.ClickButton) && PlayerInput.instance.HasControl())
		{
			_pulling = true;
			_charge = 0f;
			_SlingshotAnim.PullBack();
		}

		if (_pulling)
		{
			_charge = Mathf.Min(1f, _charge + Time.deltaTime / chargeTime);
			if (!TBDaydreamController.GetButton(TBAVRInputType.ClickButton))
			{
				_pulling = false;
				Fire();
			}
		}
	}

	/// <summary>
	/// Put away mid-pull, the slingshot lets go without a shot.
	/// </summary>
	public override void Deactivate()
	{
		_pulling = false;
		_SlingshotAnim.ReleaseWithoutFiring();
		base.Deactivate();
	}

	public bool IsFullyCharged()
	{
		return _pulling && _charge >= 1f;
	}

	void Fire()
	{
		_SlingshotAnim.Fire();
		Kid.instance.Anim.PlayerUseImaginaryItem(itemType);

		// A weak pull does not carry as far.
		Transform source = TBDaydreamArmModel.instance.GetPointerSourceTransform();
		if (Physics.Raycast(source.position, source.forward, out _hit, range * _charge, hitMask))
		{
			SlingshotTarget target = _hit.collider.GetComponentInParent<SlingshotTarget>();
			if (target != null)
			{
				target.Hit();
			}

			Collider[] nearby = Physics.OverlapSphere(_hit.point, nearbyRadius);
			for (int i = 0; i < nearby.Length; i++)
			{
				nearby[i].SendMessage("OnSlingshotHitNearby", SendMessageOptions.DontRequireReceiver);
			}
		}
		_charge = 0f;
	}
}
