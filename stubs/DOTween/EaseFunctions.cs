// Stand-in for DOTween (Demigiant): the easing curves named by the Ease enum (Penner's equations).
using System;

namespace DG.Tweening
{
    internal static class EaseFunctions
    {
        const float Back = 1.70158f;
        const float HalfPi = (float)(Math.PI / 2), TwoPi = (float)(Math.PI * 2);

        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            return EvaluateUnclamped(ease, t);
        }

        static float EvaluateUnclamped(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * HalfPi);
                case Ease.OutSine: return (float)Math.Sin(t * HalfPi);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : InOut(Ease.InCubic, t);
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
                case Ease.InOutQuart: return InOut(Ease.InQuart, t);
                case Ease.InQuint: return t * t * t * t * t;
                case Ease.OutQuint: { float u = t - 1f; return u * u * u * u * u + 1f; }
                case Ease.InOutQuint: return InOut(Ease.InQuint, t);
                case Ease.InExpo: return t == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.OutExpo: return 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InOutExpo: return InOut(Ease.InExpo, t);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(1f - t * t);
                case Ease.OutCirc: { float u = t - 1f; return (float)Math.Sqrt(1f - u * u); }
                case Ease.InOutCirc: return InOut(Ease.InCirc, t);
                case Ease.InElastic: return 1f - EvaluateUnclamped(Ease.OutElastic, 1f - t);
                case Ease.OutElastic: return t == 0f ? 0f : (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - 0.075f) * TwoPi / 0.3f) + 1f;
                case Ease.InOutElastic: return InOut(Ease.InElastic, t);
                case Ease.InBack: return t * t * ((Back + 1f) * t - Back);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((Back + 1f) * u + Back) + 1f; }
                case Ease.InOutBack: return InOut(Ease.InBack, t);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * t)) : 0.5f * OutBounce(2f * t - 1f) + 0.5f;
                // Any Ease value not matched above runs as OutQuad here, whereas real DOTween
                // gives the Flash eases their own curves.
                default: return EvaluateUnclamped(Ease.OutQuad, t);
            }
        }

        /// <summary>First half runs the "in" curve, second half its mirror.</summary>
        static float InOut(Ease inEase, float t) =>
            t < 0.5f ? 0.5f * EvaluateUnclamped(inEase, 2f * t) : 1f - 0.5f * EvaluateUnclamped(inEase, 2f - 2f * t);

        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
    }
}
