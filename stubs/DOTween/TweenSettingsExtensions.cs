// Stand-in for DOTween's DG.Tweening.TweenSettingsExtensions (the library is not here): the settings and sequence
// building calls the game chains on tweens. Each returns the tween it was called on.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t == null || !t.isActive) return t;
            t.easeType = ease;
            return t;
        }

        // For Back the amplitude is the overshoot; for Elastic, amplitude and period of the oscillation.
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            if (t == null || !t.isActive) return t;
            t.easeType = ease;
            t.easeOvershootOrAmplitude = amplitude;
            t.easePeriod = period;
            return t;
        }

        // Each loop restarts from the start value.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t == null || !t.isActive || t.startedUp) return t;
            t.loops = loops < 1 ? 1 : loops;
            return t;
        }

        public static T SetLink<T>(this T t, GameObject gameObject, LinkBehaviour behaviour) where T : Tween
        {
            if (t == null || !t.isActive) return t;
            t.linkTarget = gameObject;
            t.linkBehaviour = behaviour;
            t.linkTargetWasActive = true;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t == null || !t.isActive) return t;
            t.onComplete = action;
            return t;
        }

        // Places the tween at the current end of the sequence.
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (!CanAdd(s, t)) return s;
            s.Insert(s.duration, t);
            return s;
        }

        // Places the tween at the start of the one appended last, so both run together.
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (!CanAdd(s, t)) return s;
            s.Insert(s.LastAppendedPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s == null || !s.isActive || s.startedUp) return s;
            s.AppendInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s == null || !s.isActive || s.startedUp || callback == null) return s;
            s.InsertCallback(s.duration, callback);
            return s;
        }

        // A sequence takes tweens until it starts; a tween goes into one sequence only.
        static bool CanAdd(Sequence s, Tween t)
        {
            if (s == null || !s.isActive || s.startedUp) return false;
            if (t == null || !t.isActive || t.isSequenced || t.startedUp) return false;
            return true;
        }
    }
}
