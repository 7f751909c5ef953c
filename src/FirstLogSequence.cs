/*
 * Directs the kid's reactions around a log event. LogMoveStart makes the kid awed and looking at
 * the log, and LogMoveBack releases that. LogMoveEnd starts two coroutines: one that plays a
 * stinger and loops the kid's gaze between the end point and the camera, and one that watches the
 * kid's speed. When the kid starts moving, EndSequence stops every coroutine on this component,
 * clears the attention target and deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class FirstLogSequence : MonoBehaviour
{
	public Transform logAttentionPoint;

	public Transform endAttentionPoint;

	public void LogMoveStart()
	{
		// Once EndSequence has deactivated the object, later log events do nothing here.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		Kid.instance.Anim.SetAwed(true);
		Kid.instance.Controller.SetAttentionTarget(logAttentionPoint, true, true);
	}
	
	public void LogMoveBack()
    {
		Debug.Log("log put back");
		Kid.instance.Anim.SetAwed(false);
		Kid.instance.Controller.SetAttentionTarget(null, true, true);
	}

	public void LogMoveEnd()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		StartCoroutine(CheckForSequenceEnd());
		StartCoroutine(LogMoveEndRoutine());
	}

	private IEnumerator LogMoveEndRoutine()
	{
		var trigger = GetComponent<StingerTrigger>();
		if (trigger != null)
        {
			trigger.PlayStinger();
        }
		Kid.instance.Controller.SetAttentionTarget(PrineVia.TBCameraRig.instance.GetTBCenter(), false, true);
		Kid.instance.Anim.PlayReaction(2, false);
		// TurnToFaceRoot runs on this component, so StopAllCoroutines in EndSequence also ends it.
		StartCoroutine(Kid.instance.Controller.TurnToFaceRoot(Vector3.right));
		// This loop never ends on its own; CheckForSequenceEnd stops it. Each pass takes 3–4s:
		// 2–3s, then a look at the end point if it is in view, then 1s, then a look at the camera
		// centre if it is in view.
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(2f, 3f));
			if (Kid.instance.Controller.TransformInView(endAttentionPoint))
			{
				Kid.instance.Controller.SetAttentionTarget(endAttentionPoint, false, true);
			}
			yield return new WaitForSeconds(1f);
			if (Kid.instance.Controller.TransformInView(PrineVia.TBCameraRig.instance.GetTBCenter()))
			{
				Kid.instance.Controller.SetAttentionTarget(PrineVia.TBCameraRig.instance.GetTBCenter(), false, true);
			}
		}
	}

	private IEnumerator CheckForSequenceEnd()
	{
		// Ends the sequence once the kid's speed reaches 0.1 or more.
		while (Kid.instance.Controller.GetSpeed() < 0.1f)
		{
			yield return null;
		}
		EndSequence();
	}

	private void EndSequence()
	{
		StopAllCoroutines();
		Kid.instance.Controller.SetAttentionTarget(null, true, true);
		base.gameObject.SetActive(false);
	}

	private void FinishSequence()
	{
		Debug.Log("FirstLogSequence FinishSequence");
		Kid.instance.Controller.SetAttentionTarget(endAttentionPoint, true, true);
		gameObject.SetActive(false);
	}
}
