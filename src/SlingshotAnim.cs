/*
 * Controls a slingshot Animator: the pullBack bool is on while drawn and off on release or fire,
 * and GetPower reads the animator's power float.
 */
using UnityEngine;

public class SlingshotAnim : Anim {
	public void PullBack()
	{
		_animator.SetBool(SlingshotAnimHashIDs.pullBackBool, true);
	}

	public void ReleaseWithoutFiring()
	{
		_animator.SetBool(SlingshotAnimHashIDs.pullBackBool, false);
	}

	public void Fire()
	{
		_animator.SetBool(SlingshotAnimHashIDs.pullBackBool, false);
	}

	public float GetPower()
	{
		return _animator.GetFloat(SlingshotAnimHashIDs.powerFloat);
	}
}
