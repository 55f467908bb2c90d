// Stand-in for DOTween's DG.Tweening.ShortcutExtensions (the library is not here): the tweens of Transform and
// Camera values the game calls. Positions are local unless the name says otherwise (DOMove, DOPath).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
            => TweenValues.To(target, () => target.orthographicSize, x => target.orthographicSize = x, endValue, duration);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenValues.To(target, () => target.position, x => target.position = x, endValue, duration, snapping);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenValues.To(target, () => target.localPosition, x => target.localPosition = x, endValue, duration, snapping);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenValues.To(target, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => TweenValues.To(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, snapping);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => TweenValues.To(target, () => target.localScale, x => target.localScale = x, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => TweenValues.To(target, () => target.localScale.x, x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);

        // FastBeyond360: the Euler angles move straight to the end value, so 720 on an axis turns twice.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
            => TweenValues.To(target, () => target.eulerAngles, x => target.eulerAngles = x, endValue, duration);

        // Swings the local scale out by punch and back, vibrato times a second, ending where it started.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
            => Offsets(target, () => target.localScale, x => target.localScale = x, Waypoints.Punch(punch, duration, vibrato, elasticity), duration, false);

        // Swings the local position out by punch and back, vibrato times a second, ending where it started.
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
            => Offsets(target, () => target.localPosition, x => target.localPosition = x, Waypoints.Punch(punch, duration, vibrato, elasticity), duration, snapping);

        // Shakes the local position by up to strength, vibrato times a second, ending where it started.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
            => Offsets(target, () => target.localPosition, x => target.localPosition = x, Waypoints.Shake(strength, duration, vibrato, randomness, fadeOut), duration, snapping);

        // Moves the local position to endValue in numJumps hops of jumpPower height. As in DOTween this is a sequence.
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            if (numJumps < 1) numJumps = 1;
            var jump = new Tweener(duration, target, () =>
            {
                var start = target.localPosition;
                return t =>
                {
                    var p = TweenValues.Lerp(start, endValue, t);
                    float hop = t * numJumps;
                    hop -= (float)Math.Floor(hop);
                    if (t >= 1f) hop = 0f;
                    p.y += jumpPower * 4f * hop * (1f - hop);
                    target.localPosition = TweenValues.Snap(p, snapping);
                };
            }).SetEase(Ease.Linear);
            var s = DOTween.Sequence();
            s.target = target;
            s.Append(jump);
            return s.SetEase(Ease.OutQuad);
        }

        // Moves the world position along a curve from where it is through the waypoints.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode = PathMode.Full3D, int resolution = 10)
            => Path(target, () => target.position, x => target.position = x, path, duration, resolution);

        // Moves the local position along a curve from where it is through the waypoints.
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode = PathMode.Full3D, int resolution = 10)
            => Path(target, () => target.localPosition, x => target.localPosition = x, path, duration, resolution);

        static Tweener Path(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3[] path, float duration, int resolution)
        {
            var waypoints = (Vector3[])path.Clone();
            return new Tweener(duration, target, () =>
            {
                var curve = Waypoints.CatmullRom(getter(), waypoints, resolution);
                return t => setter(curve(t));
            });
        }

        static Tweener Offsets(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3[] offsets, float duration, bool snapping)
        {
            return new Tweener(duration, target, () =>
            {
                var start = getter();
                return t => setter(TweenValues.Snap(start + Waypoints.Along(offsets, t), snapping));
            });
        }
    }
}
