using UnityEngine;
using UnityEngine.Rendering;
using DG.Tweening;
using PrineVia;

/// <summary>
/// A real item lying in a level. Pointing at it (or its icon) and clicking sends the kid to pick it
/// up; the kid then carries it as his equipped item (a torch is held up) and it goes into the
/// inventory. At an imaginary item location it turns into its imaginary form.
/// </summary>
public class Item : MonoBehaviour
{
	public enum Types
	{
		None,
		Torch,
		Key
	}

	public Types type;
	public GameObject realModel;
	public GameObject imaginaryModel;
	public Vector3 presentationAngle;
	public Vector3 interactionIconOffset = Vector3.up;

	private InteractionIcon _interactionIcon;
	private Renderer[] _renderers;
	private Vector3 _defaultScale;
	private bool _imaginary;
	private bool _equipped;

	void Awake()
	{
		_defaultScale = transform.localScale;
		_renderers = GetComponentsInChildren<Renderer>(true);
		ItemsManager.RegisterItem(this);
		CreateInteractionIcon();
	}

	void OnEnable()
	{
		ReticleManager.OnObjectHoverEnter += OnHoverEnter;
		ReticleManager.OnObjectHoverExit += OnHoverExit;
		ReticleManager.OnObjectSelected += OnSelected;
		ReticleManager.OnObjectDeselected += OnDeselected;
	}

	void OnDisable()
	{
		ReticleManager.OnObjectHoverEnter -= OnHoverEnter;
		ReticleManager.OnObjectHoverExit -= OnHoverExit;
		ReticleManager.OnObjectSelected -= OnSelected;
		ReticleManager.OnObjectDeselected -= OnDeselected;
	}

	void CreateInteractionIcon()
	{
		InteractionIcon prefab = InteractionIconManager.GetIconPrefab();
		if (prefab != null)
		{
			_interactionIcon = Instantiate(prefab);
			if (_interactionIcon.actionIconRenderer is SpriteRenderer)
			{
				((SpriteRenderer)_interactionIcon.actionIconRenderer).sprite = InteractionIconManager.GetItemIcon(type);
			}
		}
		else
		{
			GameObject go = new GameObject("InteractionIcon");
			go.AddComponent<SphereCollider>().isTrigger = true;
			_interactionIcon = go.AddComponent<InteractionIcon>();
		}
		_interactionIcon.transform.SetParent(transform);
		_interactionIcon.transform.position = transform.position + interactionIconOffset;
	}

	public InteractionIcon GetInteractionIcon()
	{
		return _interactionIcon;
	}

	bool IsThis(GameObject go)
	{
		return go != null && (go == gameObject || go == _interactionIcon.gameObject);
	}

	void OnHoverEnter(GameObject go)
	{
		if (IsThis(go) && !_equipped)
		{
			ReticleManager.instance.SetHoveredItem(this);
		}
	}

	void OnHoverExit(GameObject go)
	{
		if (IsThis(go) && ReticleManager.instance.GetHoveredItem() == this)
		{
			ReticleManager.instance.SetHoveredItem(null);
		}
	}

	/// <summary>
	/// Sends the kid to pick the item up; the used icon goes away.
	/// </summary>
	void OnSelected(GameObject go)
	{
		if (!IsThis(go) || _equipped || Kid.instance.GetTargetItem() == this)
		{
			return;
		}
		ReticleManager.instance.SetSelectedItem(this);
		ReticleManager.instance.SetHoveredItem(null);
		_interactionIcon.DisableInteractionIcon();
		Kid.instance.SetTargetItem(this);
	}

	void OnDeselected(GameObject go)
	{
		if (IsThis(go) && ReticleManager.instance.GetSelectedItem() == this)
		{
			ReticleManager.instance.SetSelectedItem(null);
		}
	}

	public bool IsImaginary()
	{
		return _imaginary;
	}

	public void SetImaginary(bool imaginary)
	{
		_imaginary = imaginary;
		if (realModel != null)
		{
			realModel.SetActive(!imaginary);
		}
		if (imaginaryModel != null)
		{
			imaginaryModel.SetActive(imaginary);
		}
	}

	/// <summary>
	/// An equipped item is carried in the kid's right hand and kept in the inventory; unequipped it
	/// is put away.
	/// </summary>
	public void SetEquipped(bool equipped)
	{
		_equipped = equipped;
		if (equipped)
		{
			transform.SetParent(Kid.instance.GetHand(false));
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = _defaultScale;
			if (Inventory.instance != null)
			{
				Inventory.instance.AddItem(this);
			}
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Draws the item in the given queue (plus offset), e.g. over the thought bubble.
	/// </summary>
	public void SetRenderQueue(RenderQueue queue, int offset)
	{
		for (int i = 0; i < _renderers.Length; i++)
		{
			_renderers[i].material.renderQueue = (int)queue + offset;
		}
	}

	/// <summary>
	/// Turns the item to the camera rig's heading, then to its presentation angle.
	/// </summary>
	public void DisplayTowardCamera()
	{
		transform.rotation = TBCameraRig.instance.transform.rotation * Quaternion.Euler(presentationAngle);
	}

	public Tween Scale(bool scaleUp, float scaleTime = 0.5f, float overrideScale = -1.0f)
	{
		if (scaleUp)
		{
			gameObject.SetActive(true);
			return transform.DOScale(overrideScale < 0.0f ? _defaultScale : Vector3.one * overrideScale, scaleTime);
		}
		return transform.DOScale(overrideScale < 0.0f ? Vector3.zero : Vector3.one * overrideScale, scaleTime)
			.OnComplete(() => { gameObject.SetActive(false); });
	}
}
