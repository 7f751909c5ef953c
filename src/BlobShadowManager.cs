using UnityEngine;

/// <summary>
/// Keeps each blob shadow on the ground under its character, lying on the surface. Disabling the
/// manager hides the shadows.
/// </summary>
public class BlobShadowManager : MonoBehaviour
{
	public static BlobShadowManager instance;

	[System.Serializable]
	public class BlobShadow
	{
		public Transform target;
		public Transform shadow;
	}

	public BlobShadow[] shadows;
	public LayerMask groundMask = ~0;
	public float maxDistance = 5f;

	private RaycastHit _hit;

	void Awake()
	{
		instance = this;
	}

	void OnEnable()
	{
		ToggleShadows(true);
	}

	void OnDisable()
	{
		ToggleShadows(false);
	}

	void LateUpdate()
	{
		for (int i = 0; i < shadows.Length; i++)
		{
			// Cast from a little above the character's feet so the ground it stands on is found.
			bool grounded = Physics.Raycast(shadows[i].target.position + Vector3.up * 0.5f, Vector3.down, out _hit, maxDistance, groundMask);
			shadows[i].shadow.gameObject.SetActive(grounded);
			if (grounded)
			{
				shadows[i].shadow.position = _hit.point + _hit.normal * 0.01f;
				shadows[i].shadow.rotation = Quaternion.FromToRotation(Vector3.up, _hit.normal);
			}
		}
	}

	void ToggleShadows(bool on)
	{
		for (int i = 0; i < shadows.Length; i++)
		{
			shadows[i].shadow.gameObject.SetActive(on);
		}
	}
}
