/*
 * Locks a set of InteractiveObjects by turning off their selectability and releasing any that the
 * reticle holds. Unlocking turns selectability back on, and each path fires its UnityEvent. A
 * counter tracks locks minus unlocks. With hasMaxLockCount set, it is clamped to 0..maxLockCount,
 * and reaching the cap stops further locks from having any effect. Start locks once if startLocked
 * is set.
 */
using UnityEngine;
using UnityEngine.Events;
using EasyEditor;

public class Lock : MonoBehaviour
{
	[HideInInspector] public Transform transform;
	
	public bool hasMaxLockCount;
	[Visibility("hasMaxLockCount", true)] public int maxLockCount = 1;
	private int _currentLockCount;
	private bool _hasMaxLocks;

    [Tooltip("Should this object start locked at the beginning of the level?")]
    public bool startLocked = true;

	[Tooltip("Use this if you want to control when something is allowed to be locked. Generally, just leave this set to TRUE.")]
	public bool canBeLocked = true;

	[System.Serializable]
	public class LockEvent : UnityEvent
	{
	}
	public InteractiveObject[] objectsToLock;
	public LockEvent OnLocked;
	public LockEvent OnUnlocked;

	protected virtual void Awake()
	{
		transform = GetComponent<Transform>();
	}

	protected virtual void Start( )
	{
		if( startLocked )
		{
			LockObjects();
		}
	}
	
	public virtual void LockObjects()
	{
        // The counter increments even when this block is skipped. With maxLockCount 1, lock, lock,
        // unlock gives counts 1, 1 (clamped), 0, and locking works again.
        if ( canBeLocked && !_hasMaxLocks )
		{
			for( int i = 0; i < objectsToLock.Length; i ++ )
			{
				if( objectsToLock[i] != null )
				{
					// if the object is selected, stop selecting it
					if( ReticleManager.instance.GetSelectedInteractiveObject() == objectsToLock[i] )
					{
						ReticleManager.instance.OnClickUp();
					}
					objectsToLock[i].SetCanBeSelected( false );
				}
			}
			if(OnLocked != null)
			{
				OnLocked.Invoke();
			}
        }
		IncrementLockCount();
	}
	
	public virtual void UnlockObjects()
	{
		// Unlocking has no canBeLocked or cap check; it always runs.
		for( int i = 0; i < objectsToLock.Length; i ++ )
		{
			if( objectsToLock[i] != null )
			{
				objectsToLock[i].SetCanBeSelected( true );
			}
		}
		if(OnUnlocked != null)
		{
			OnUnlocked.Invoke();
		}
		DecrementLockCount();
	}

	public void SetCanBeLocked( bool val )
    {
        canBeLocked = val;
    }

	private void SetLockCount( int val )
	{
		// Without a cap, the count is unbounded in both directions and can go negative.
		if( hasMaxLockCount )
		{
			if( val < 0 )
			{
				SetHasMaxLocks( false );
				_currentLockCount = 0;
			}
			else if( val >= maxLockCount )
			{
				SetHasMaxLocks( true );
				_currentLockCount = maxLockCount;
			}
			else
			{
				SetHasMaxLocks( false );
				_currentLockCount = val;
			}
		}
		else
		{
			_currentLockCount = val;
		}
	}

	private void IncrementLockCount()
	{
		SetLockCount( _currentLockCount + 1 );
	}

	private void DecrementLockCount()
	{
		SetLockCount( _currentLockCount - 1 );
	}

	private void SetHasMaxLocks( bool val )
	{
		_hasMaxLocks = val;
	}
}
