// Replaces DOTween's Ease enum and EaseManager: Robert Penner's curves as DOTween computes them
// (overshoot 1.70158, elastic period 0.3); the Flash eases use the nearest plain curve, and Unset
// falls back to OutQuad as DOTween's evaluator does.
using System;

namespace DG.Tweening {
    public enum Ease {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc,
        InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash
    }

    internal static class EaseManager {
        /// <summary>
        /// Fixed here, unlike DOTween, where SetEase can pass its own overshoot for the Back eases
        /// and its own amplitude and period for the Elastic ones; the Elastic cases below hard-code
        /// their periods.
        /// </summary>
        const float Overshoot = 1.70158f;
        const double TwoPi = Math.PI * 2;

        // Maps a tween's progress t (0..1) to its eased progress.
        public static float Evaluate(Ease ease, float t) {
            double x = t;
            switch (ease) {
                // No Flash ease flashes here, while in DOTween their overshoot value sets how many
                // flashes they make.
                case Ease.Linear: case Ease.Flash: return t;
                case Ease.InSine: return (float) (1 - Math.Cos(x * Math.PI / 2));
                case Ease.OutSine: return (float) Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine: return (float) (-(Math.Cos(Math.PI * x) - 1) / 2);
                case Ease.InQuad: case Ease.InFlash: return t * t;
                case Ease.InOutQuad: case Ease.InOutFlash: return InOut(t, 2);
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuart: return (float) Math.Pow(x, 4);
                case Ease.OutQuart: return Out(t, 4);
                case Ease.InOutQuart: return InOut(t, 4);
                case Ease.InQuint: return (float) Math.Pow(x, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InOutQuint: return InOut(t, 5);
                case Ease.InExpo: return t <= 0f ? 0f : (float) Math.Pow(2, 10 * (x - 1));
                case Ease.OutExpo: return t >= 1f ? 1f : (float) (1 - Math.Pow(2, -10 * x));
                case Ease.InOutExpo:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return (float) (x < 0.5 ? Math.Pow(2, 20 * x - 10) / 2 : (2 - Math.Pow(2, -20 * x + 10)) / 2);
                case Ease.InCirc: return (float) (1 - Math.Sqrt(Math.Max(0, 1 - x * x)));
                case Ease.OutCirc: return (float) Math.Sqrt(Math.Max(0, 1 - (x - 1) * (x - 1)));
                case Ease.InOutCirc:
                    return (float) (x < 0.5 ? (1 - Math.Sqrt(Math.Max(0, 1 - 4 * x * x))) / 2
                        : (Math.Sqrt(Math.Max(0, 1 - (2 - 2 * x) * (2 - 2 * x))) + 1) / 2);
                case Ease.InElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return (float) (-Math.Pow(2, 10 * (x - 1)) * Math.Sin((x - 1 - 0.075) * TwoPi / 0.3));
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    return (float) (Math.Pow(2, -10 * x) * Math.Sin((x - 0.075) * TwoPi / 0.3) + 1);
                case Ease.InOutElastic: {
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    double u = 2 * x - 1, p = 0.45, s = p / 4;
                    return (float) (u < 0 ? -0.5 * Math.Pow(2, 10 * u) * Math.Sin((u - s) * TwoPi / p)
                        : Math.Pow(2, -10 * u) * Math.Sin((u - s) * TwoPi / p) * 0.5 + 1);
                }
                case Ease.InBack: return t * t * ((Overshoot + 1) * t - Overshoot);
                case Ease.OutBack: { float u = t - 1; return u * u * ((Overshoot + 1) * u + Overshoot) + 1; }
                case Ease.InOutBack: {
                    float s = Overshoot * 1.525f, u = 2 * t;
                    if (u < 1) return u * u * ((s + 1) * u - s) / 2;
                    u -= 2;
                    return (u * u * ((s + 1) * u + s) + 2) / 2;
                }
                case Ease.InBounce: return 1 - OutBounce(1 - t);
                case Ease.OutBounce: return OutBounce(t);
                case Ease.InOutBounce: return t < 0.5f ? (1 - OutBounce(1 - 2 * t)) / 2 : OutBounce(2 * t - 1) / 2 + 0.5f;
                case Ease.OutQuad: case Ease.OutFlash: default: return t * (2 - t);
            }
        }

        static float Out(float t, int power) { return (float) (1 - Math.Pow(1 - t, power)); }

        static float InOut(float t, int power) {
            return t < 0.5f ? (float) (Math.Pow(2, power - 1) * Math.Pow(t, power)) : (float) (1 - Math.Pow(2 - 2 * t, power) / 2);
        }

        static float OutBounce(float t) {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}
