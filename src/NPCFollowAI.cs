/*
 * Sends the NPC controller toward a target, or toward the kid when targetKid is set, optionally as
 * a continuous destination. Reach and blocked events act only while that target is still the
 * destination, removing the continuous entry and disabling the AI when the matching flag is set.
 */
using UnityEngine;
using PrineVia;
using EasyEditor;

/// <summary>
/// Runs to and stops at a specific target.
/// </summary>
public class NPCFollowAI : BaseNPCAI
{
    public bool targetKid;

    [Visibility("targetKid", false)]
    public Transform target;

    public bool continuous;
    public bool disableOnReach;
    public bool disableOnBlocked;

    public override void Run()
    {
        if(!Controller)
            return;

        // Re-read every run so the field follows the current Kid instance.
        if(targetKid && target != Kid.instance.transform)
            target = Kid.instance.transform;

        // Already heading there, so the destination is not added again.
        if(Controller.DestinationTransformIs(target))
            return;

        if(continuous)
            Controller.AddContinuousDestination(target);

        SetDestinationTransformIfNotWaiting(target);
    }

    public override void DestinationReached()
    {
        if(!Controller || !Controller.DestinationTransformIs(target))
            return;

        if(disableOnReach)
        {
            Debug.Log("FOLLOW PATH DESTINATION REACHED");
            Controller.RemoveContinuousDestination(target);
            Disable();
        }
    }

    public override void Blocked()
    {
        if(!Controller || !Controller.DestinationTransformIs(target))
            return;

        if(disableOnBlocked)
        {
            Controller.RemoveContinuousDestination(target);
            Disable();
        }
    }

	void OnDrawGizmos()
	{
		if(!drawGizmos)
			return;

		if(!target)
			return;

		Gizmos.color = Color.green;
		Gizmos.DrawSphere(target.transform.position, 0.25f);
		Gizmos.DrawLine(transform.position, target.transform.position);
	}
}
