using UnityEngine;

/// <summary>
/// Hand reticle shown over grabbable objects. Its graphic faces the camera and, while an important
/// hand object is hovered, turns its top toward the handle that a click would take.
/// </summary>
public class ReticleHand : Reticle
{
	public static ReticleHand instance;

	private Renderer[] _renderers;
	private bool _hoveringOverImportantHandObject;
	private Handle _targetHandle;

	protected override void Awake()
	{
		base.Awake();
		instance = this;
		type = ReticleInteractionType.Hand;
		_renderers = GetComponentsInChildren<Renderer>();
		Hide();
	}

	protected override void Show()
	{
		base.Show();
		ToggleRenderers(true);
	}

	protected override void Hide()
	{
		base.Hide();
		ToggleRenderers(false);
	}

	private void ToggleRenderers(bool on)
	{
		for (int i = 0; i < _renderers.Length; i++)
		{
			_renderers[i].enabled = on;
		}
	}

	protected override void OnLateUpdate()
	{
		transform.FaceCamera();
		if (_hoveringOverImportantHandObject && _targetHandle != null)
		{
			Vector3 toHandle = Vector3.ProjectOnPlane(_targetHandle.transform.position - transform.position, transform.forward);
			if (toHandle.sqrMagnitude > 0f)
			{
				transform.rotation = Quaternion.LookRotation(transform.forward, toHandle);
			}
		}
	}

	public bool IsHoveringOverImportantHandObject()
	{
		return _hoveringOverImportantHandObject;
	}

	public void SetHoveringOverImportantHandObject(bool val)
	{
		_hoveringOverImportantHandObject = val;
	}

	public void SetTargetHandle(Handle handle)
	{
		_targetHandle = handle;
	}
}
