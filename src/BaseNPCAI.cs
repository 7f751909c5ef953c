using System;
using UnityEngine;
using EasyEditor;

[DisallowMultipleComponent]
public abstract class BaseNPCAI : CacheTransform
{
    public delegate  void AIEvent();

    public AIEvent AIEnabled;
    public AIEvent AIDisabled;
    
    public bool randomizeWaitTime = false;
    [Visibility("randomizeWaitTime", false)]
    [Tooltip("time to wait before setting destination transform")]
    public float waitTime;
    [Visibility("randomizeWaitTime", true)]
    public floatRange waitTimeRange;

    [Tooltip("whether or not to draw this AI's gizmos in the scene view")]
    public bool drawGizmos = true;


    #region abstract methods
    /// <summary>
    /// Runs this AI module.
    /// </summary>
    public abstract void Run();
    /// <summary>
    /// This is called when the NPC controller tells the AI that the destination transform was reached.
    /// </summary>
    public abstract void DestinationReached();
    /// <summary>
    /// This is called when the NPC controller tells the AI that movement is blocked
    /// </summary>
    public abstract void Blocked();
    #endregion

    internal NPCController Controller;

    [Tooltip("triggers that will activate this AI when character gets near them")]
    public ProxTriggerClass[] activateTrigger;

    [Tooltip("triggers that will disable this AI when character gets near them")]
    public ProxTriggerClass[] disableTrigger;

    private float _waitCountUp = 0.0f;

    /// <summary>
    /// When randomizeWaitTime is set, the first wait is drawn once here, before any destination has
    /// been set.
    /// </summary>
    private void Awake()
    {
        //if wait time is set to be randomized, set it here.
        if (randomizeWaitTime)
        {
            waitTime = waitTimeRange.Random();
        }
    }

    /// <summary>
    /// Enabling restarts the wait, so the first destination is never set before a full waitTime has
    /// passed.
    /// </summary>
    public virtual void Enable()
    {
        _waitCountUp = 0.0f;
        gameObject.SetActive(true);
        if (AIEnabled != null)
        {
            AIEnabled();
        }
    }

    /// <summary>
    /// AIDisabled fires while the object is still active, and the controller's destination is
    /// cleared before the object is deactivated.
    /// </summary>
    public virtual void Disable()
    {
        if (AIDisabled != null)
        {
            AIDisabled();
        }
        if (Controller)
        {
            Controller.SetDestinationTransform(null, false, 0.2f);
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the destination transform for the NPC controller, if none is already set.
    /// </summary>
    /// <param name="t"></param>
    protected void SetDestinationTransformIfNotWaiting(Transform t)
    {
        //check whether the NPC controller already has a destination transform
        if (Controller && !Controller.HasDestinationTransform())
        {
            // Each call while waiting adds one frame of deltaTime, so the wait only advances on
            // frames where this method is called.
            if (Waiting())
            {
                return; //wait
            }
            //otherwise, set the destination transform
            if (randomizeWaitTime)
            {
                // A new wait is drawn for the next destination, right after the previous wait has
                // just finished.
                waitTime = waitTimeRange.Random();
            }
            Controller.SetDestinationTransform(t, false, 0.2f);
        }
    }

    /// <summary>
    /// Counts up by deltaTime until waitTime, then resets to zero and returns false once. For
    /// example, with waitTime 1 at 60 fps, about 60 calls return true before one returns false.
    /// </summary>
    protected bool Waiting()
    {
        if (_waitCountUp < waitTime)
        {
            _waitCountUp += Time.deltaTime;
            return true;
        }
        _waitCountUp = 0.0f;
        return false;
    }


    /// <summary>
    /// Checks the triggers.
    /// </summary>
    public void CheckTriggers()
    {
        // An active AI only checks its disable triggers, and an inactive one only checks its
        // activate triggers. The first trigger that fires wins, and the rest are not checked that
        // frame.
        if (gameObject.activeSelf)
        {
            for (int i = 0; i < disableTrigger.Length; i++)
            {
                if (disableTrigger[i].Check(this))
                {
                    Debug.Log("disable triggered! " + name);
                    Disable();
                    return;
                }
            }
        }
        else
        {
            for (int i = 0; i < activateTrigger.Length; i++)
            {
                if (activateTrigger[i].Check(this))
                {
                    Debug.Log("activate triggered! " + name);
                    Enable();
                    return;
                }
            }
        }
    }

    public void DrawTriggerGizmos()
    {
        if (!drawGizmos)
        {
            return;
        }
        Gizmos.color = Color.cyan;
        if(activateTrigger == null)
        {
            return;
        }
        for (int i = 0; i < activateTrigger.Length; i++)
        {
            //draw trigger gizmo
            if(activateTrigger[i] != null && activateTrigger[i].transform != null)
                Gizmos.DrawWireSphere(activateTrigger[i].transform.position, activateTrigger[i].distance);
        }
    }
    
    /// <summary>
    /// This class has a transform, a distance, and checks to see if the object is within that distance.
    /// It is used to trigger behaviour based on that proximity check.
    /// </summary>
    [Serializable]
    public class ProxTriggerClass
    {
        public Transform transform;
        public float distance;

        private bool _triggered;

        /// <summary>
        /// Check if the passed object is closer than distance to the transform below.
        /// </summary>
        /// <returns>true if this is the first time it is true, false otherwise.</returns>
        /// <param name="ai">Ai.</param>
        public bool Check(BaseNPCAI ai)
        {
            // Distance is measured on the XZ plane, so height differences are ignored. A trigger
            // fires only on the frame the object enters the range, and it must leave the range
            // before it can fire again.
            if (Vector2.Distance(ai.transform.position.xz(), transform.position.xz()) < distance)
            {
                bool alreadyTriggered = _triggered;
                _triggered = true;
                return !alreadyTriggered;
            }
            _triggered = false;
            return false;
        }
    }

}
