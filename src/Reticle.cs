using System;
using UnityEngine;

/// <summary>
/// Base of the reticles that ReticleManager instantiates and switches between. A reticle shows
/// itself when the manager changes to its type and hides otherwise; while shown it runs
/// OnLateUpdate from the UpdateManager's late update list.
/// </summary>
public abstract class Reticle : MonoBehaviour
{
	public enum ReticleInteractionType
	{
		Pointer,
		Hand,
		Kid,
		UI
	}

	[Serializable]
	public struct ReticleSettings
	{
		[Tooltip("Jump straight to the hit depth instead of easing toward it.")]
		public bool adjustDepthInstantly;
		[Tooltip("Face along the hit surface's normal instead of facing the camera.")]
		public bool orientToSurface;
	}

	public ReticleInteractionType type;
	public ReticleSettings settings;

	/// <summary>
	/// Raised with the selected object when a reticle selects, and with the released object when
	/// it deselects. Fields, not events, so subclasses can raise them.
	/// </summary>
	public static ReticleManager.ObjectInteraction OnObjectSelected;
	public static ReticleManager.ObjectInteraction OnObjectDeselected;

	protected bool _isActive;
	protected Vector3 _initialScale;
	private bool _lateUpdating;

	protected virtual void Awake()
	{
		_initialScale = transform.localScale;
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnEnable()
	{
		ReticleManager.OnReticleChanged += OnReticleChanged;
	}

	protected virtual void OnDisable()
	{
		ReticleManager.OnReticleChanged -= OnReticleChanged;
		UpdateManager.OnLateUpdate -= OnLateUpdate;
		_lateUpdating = false;
	}

	/// <summary>
	/// Shows this reticle when the manager changes to its type and hides it for any other reticle.
	/// The UI broadcast of a pause leaves it as it is, since the manager keeps its active reticle
	/// through the pause and does not broadcast it again on resume. Returns whether it is shown.
	/// </summary>
	protected virtual bool OnReticleChanged(ReticleInteractionType newType)
	{
		if (newType == type)
		{
			Show();
		}
		else if (newType != ReticleInteractionType.UI)
		{
			Hide();
		}
		return _isActive;
	}

	protected virtual void Show()
	{
		_isActive = true;
		if (!_lateUpdating)
		{
			_lateUpdating = true;
			UpdateManager.OnLateUpdate += OnLateUpdate;
		}
	}

	protected virtual void Hide()
	{
		_isActive = false;
		if (_lateUpdating)
		{
			_lateUpdating = false;
			UpdateManager.OnLateUpdate -= OnLateUpdate;
		}
	}

	protected virtual void OnLateUpdate()
	{
	}

	public virtual void BeginHoverOnObject()
	{
	}

	public virtual void EndHoverOnObject()
	{
	}

	public virtual void SelectObject()
	{
		if (OnObjectSelected != null)
		{
			OnObjectSelected(ReticleManager.instance.GetSelectedObject());
		}
	}

	public virtual void DeselectObject(GameObject go)
	{
		if (OnObjectDeselected != null)
		{
			OnObjectDeselected(go);
		}
	}
}
