using UnityEngine;
using System.Collections;

/// <summary>
/// Drives the enemy's animator from Enemy and EnemyController: movement, turning, attacking and
/// threatening. A landed attack makes the Kid fail.
/// </summary>
public class EnemyAnim : Anim
{
	[Tooltip("Seconds from the start of the attack to the moment it catches the Kid.")]
	public float attackHitDelay = 0.5f;

	/// <summary>
	/// signedAngle is in degrees (positive turns right); it is sent to the animator as -1..1.
	/// </summary>
	public void Turn(float signedAngle)
	{
		_animator.SetFloat(EnemyAnimHashIDs.turnSpeedFloat, Mathf.Clamp(signedAngle / 180f, -1f, 1f));
	}

	/// <summary>
	/// speed is normalized, 0 standing to 1 running at full speed.
	/// </summary>
	public void SetMovementSpeed(float speed)
	{
		_animator.SetFloat(EnemyAnimHashIDs.speedFloat, speed);
	}

	public void Attack()
	{
		_animator.SetFloat(EnemyAnimHashIDs.speedFloat, 0f);
		_animator.SetBool(EnemyAnimHashIDs.attackingBool, true);
		_animator.SetTrigger(EnemyAnimHashIDs.attackTrigger);
		StartCoroutine(AttackRoutine());
	}

	IEnumerator AttackRoutine()
	{
		yield return new WaitForSeconds(attackHitDelay);
		Kid.instance.Fail();
	}

	public void ResetAnimations()
	{
		StopAllCoroutines();
		_animator.SetBool(EnemyAnimHashIDs.attackingBool, false);
		_animator.SetFloat(EnemyAnimHashIDs.speedFloat, 0f);
		_animator.SetFloat(EnemyAnimHashIDs.turnSpeedFloat, 0f);
		_animator.SetTrigger(EnemyAnimHashIDs.resetTrigger);
	}

	/// <summary>
	/// Holds the attacking pose toward whatever is ahead for the given time, without catching the
	/// Kid, then returns to moving.
	/// </summary>
	public IEnumerator ThreatenForDuration(float duration)
	{
		_animator.SetFloat(EnemyAnimHashIDs.speedFloat, 0f);
		_animator.SetBool(EnemyAnimHashIDs.attackingBool, true);
		yield return new WaitForSeconds(duration);
		_animator.SetBool(EnemyAnimHashIDs.attackingBool, false);
	}
}
