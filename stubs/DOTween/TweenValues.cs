// Stand-in for DOTween's value plugins (the library is not here): how a value moves between its start and end value
// by an eased fraction, which may pass 0 or 1 for Back and Elastic. Snapping rounds to whole numbers, as in DOTween.
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenValues
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * t;

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));

        public static Color Lerp(Color a, Color b, float t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));

        public static float Snap(float v, bool snapping) => snapping ? (float)Math.Round(v) : v;

        public static Vector2 Snap(Vector2 v, bool snapping) => snapping ? new Vector2(Snap(v.x, true), Snap(v.y, true)) : v;

        public static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;

        // A tween of a Vector3 from the value read at startup to endValue.
        public static Tweener To(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration, bool snapping = false)
        {
            return new Tweener(duration, target, () =>
            {
                var start = getter();
                return t => setter(Snap(Lerp(start, endValue, t), snapping));
            });
        }

        public static Tweener To(UnityEngine.Object target, Func<Vector2> getter, Action<Vector2> setter, Vector2 endValue, float duration, bool snapping = false)
        {
            return new Tweener(duration, target, () =>
            {
                var start = getter();
                return t => setter(Snap(Lerp(start, endValue, t), snapping));
            });
        }

        public static Tweener To(UnityEngine.Object target, Func<float> getter, Action<float> setter, float endValue, float duration, bool snapping = false)
        {
            return new Tweener(duration, target, () =>
            {
                var start = getter();
                return t => setter(Snap(Lerp(start, endValue, t), snapping));
            });
        }

        public static Tweener To(UnityEngine.Object target, Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            return new Tweener(duration, target, () =>
            {
                var start = getter();
                return t => setter(Lerp(start, endValue, t));
            });
        }

        // Only the alpha moves; the colour channels stay as they are at each step.
        public static Tweener ToAlpha(UnityEngine.Object target, Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return new Tweener(duration, target, () =>
            {
                float start = getter().a;
                return t =>
                {
                    var c = getter();
                    c.a = Lerp(start, endValue, t);
                    setter(c);
                };
            });
        }
    }
}
