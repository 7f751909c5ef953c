// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: the colour and raycast flag the code
// sets; CrossFadeColor/CrossFadeAlpha fade the CanvasRenderer colour at once or over the given time.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;
        private Coroutine m_Tween;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        /// <summary>
        /// The nearest parent Canvas is not checked for being enabled here; Unity's Graphic.canvas
        /// skips canvases that are not active and enabled.
        /// </summary>
        public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }

        public CanvasRenderer canvasRenderer { get { return GetComponent<CanvasRenderer>(); } }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            CanvasRenderer cr = canvasRenderer;
            Color from = cr.GetColor();
            // When both flags are false a running fade is stopped here; Unity's Graphic returns
            // and leaves it running.
            if (from.Equals(targetColor) || (!useRGB && !useAlpha))
            {
                if (m_Tween != null) { StopCoroutine(m_Tween); m_Tween = null; }
                return;
            }
            if (!useRGB) { targetColor.r = from.r; targetColor.g = from.g; targetColor.b = from.b; }
            if (!useAlpha) targetColor.a = from.a;

            if (m_Tween != null) { StopCoroutine(m_Tween); m_Tween = null; }
            if (duration <= 0f || !gameObject.activeInHierarchy) { cr.SetColor(targetColor); return; }
            m_Tween = StartCoroutine(Fade(cr, from, targetColor, duration, ignoreTimeScale));
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        private IEnumerator Fade(CanvasRenderer cr, Color from, Color to, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                cr.SetColor(Color.Lerp(from, to, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            m_Tween = null;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        public bool maskable = true;
    }
}
