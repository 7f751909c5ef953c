using UnityEngine;

namespace PrineVia
{
	/// <summary>
	/// Highlights a renderer while a grabby hand hovers its object, by lighting the material's
	/// emission.
	/// </summary>
	public class TBGrabbyGlow : MonoBehaviour
	{
		public Color glowColor = new Color(0.35f, 0.35f, 0.35f);

		private Renderer _renderer;

		void Awake()
		{
			_renderer = GetComponent<Renderer>();
		}

		public void OnHoverEnter()
		{
			SetGlow(true);
		}

		public void OnHoverExit()
		{
			SetGlow(false);
		}

		void SetGlow(bool on)
		{
			if (_renderer == null)
				return;

			_renderer.material.SetColor("_EmissionColor", on ? glowColor : Color.black);
		}
	}
}
