// Stand-in for DOTween's DG.Tweening.Core.Easing.EaseManager (the library is not here): the ease curves, as Robert
// Penner's equations that DOTween uses. Evaluate gives the eased fraction (0 at the start, 1 at the end; Back and
// Elastic go past the ends on the way).
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        const float PiOver2 = (float)(Math.PI * 0.5);
        const float TwoPi = (float)(Math.PI * 2);

        public static float Evaluate(Ease easeType, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (duration <= 0f) return 1f;
            float t = time / duration;
            switch (easeType)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return -(float)Math.Cos(t * PiOver2) + 1f;
                case Ease.OutSine: return (float)Math.Sin(t * PiOver2);
                case Ease.InQuad: return t * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: t -= 1f; return t * t * t + 1f;
                case Ease.InQuart: return t * t * t * t;
                case Ease.InOutQuart:
                    t *= 2f;
                    if (t < 1f) return 0.5f * t * t * t * t;
                    t -= 2f;
                    return -0.5f * (t * t * t * t - 2f);
                case Ease.OutQuint: t -= 1f; return t * t * t * t * t + 1f;
                case Ease.InExpo: return time == 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
                case Ease.InCirc: return -((float)Math.Sqrt(1f - t * t) - 1f);
                case Ease.OutCirc: t -= 1f; return (float)Math.Sqrt(1f - t * t);
                case Ease.InOutCirc:
                    t *= 2f;
                    if (t < 1f) return -0.5f * ((float)Math.Sqrt(1f - t * t) - 1f);
                    t -= 2f;
                    return 0.5f * ((float)Math.Sqrt(1f - t * t) + 1f);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((overshootOrAmplitude + 1f) * t + overshootOrAmplitude) + 1f;
                case Ease.OutElastic:
                {
                    if (time == 0f) return 0f;
                    // A time past the duration gives exactly 1 here, while DOTween returns 1 only
                    // when the fraction is exactly 1.
                    if (t >= 1f) return 1f;
                    if (period == 0f) period = duration * 0.3f;
                    float s;
                    if (overshootOrAmplitude < 1f) { overshootOrAmplitude = 1f; s = period / 4f; }
                    else s = period / TwoPi * (float)Math.Asin(1f / overshootOrAmplitude);
                    return overshootOrAmplitude * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t * duration - s) * TwoPi / period) + 1f;
                }
                // Any Ease number not named in this switch also gets this OutQuad curve here,
                // unlike DOTween, which has its own curve for each of its other eases.
                default: // Ease.OutQuad, DOTween's default
                    return -t * (t - 2f);
            }
        }
    }
}
