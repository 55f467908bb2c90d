// Stand-in for DOTween's DG.Tweening.Tween (the library is not here): what tweeners and sequences share. A tween plays
// from its creation (DOTween's autoplay), is moved on by the frame time on each frame of UnityEngine.FrameLoop (see
// TweenManager), calls OnComplete when it reaches its end, and is then killed (DOTween's autokill).
using System;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal Ease easeType;
        internal float easeOvershootOrAmplitude = 1.70158f;
        internal float easePeriod;
        internal TweenCallback onComplete;

        internal bool isActive = true;      // false once killed
        internal bool isPlaying = true;
        internal bool isSequenced;          // nested in a Sequence, which moves it
        internal bool isComplete;
        internal bool startedUp;
        internal float elapsed;             // time played, all loops together

        // The object whose destruction kills the tween (DOTween's safe mode), and the SetLink target.
        internal UnityEngine.Object target;
        internal GameObject linkTarget;
        internal LinkBehaviour linkBehaviour;
        internal bool linkTargetWasActive = true;

        internal float FullDuration => duration * loops;

        // Reads the start values; runs when the tween is first moved, as in DOTween.
        internal abstract void Startup();

        // Applies the tween at a time inside one loop. loopRestarted: the previous loop has just ended.
        internal abstract void ApplyAt(float loopTime, bool loopRestarted);

        internal float Eased(float loopTime)
            => EaseManager.Evaluate(easeType, loopTime, duration, easeOvershootOrAmplitude, easePeriod);

        // Moves the tween to a time counted from its start over all loops; calls OnComplete on reaching the end.
        internal void MoveTo(float time)
        {
            if (!startedUp) { startedUp = true; Startup(); }
            float full = FullDuration;
            bool reachesEnd = time >= full;
            if (reachesEnd) time = full;

            int prevLoop = LoopOf(elapsed);
            elapsed = time;
            int loop = LoopOf(time);
            float loopTime = duration <= 0f ? 0f : (reachesEnd ? duration : time - loop * duration);
            for (int l = prevLoop; l < loop; l++)
            {
                ApplyAt(duration, false);
                ApplyAt(0f, true);
            }
            ApplyAt(loopTime, false);

            if (reachesEnd && !isComplete)
            {
                isComplete = true;
                Invoke(onComplete);
            }
        }

        int LoopOf(float time)
        {
            if (duration <= 0f) return 0;
            int loop = (int)(time / duration);
            return loop >= loops ? loops - 1 : loop;
        }

        // Rewinds a nested tween for the next loop of its sequence; its start values stay.
        internal virtual void Rewind()
        {
            elapsed = 0f;
            isComplete = false;
        }

        // An exception in a callback is logged and the tween goes on, as in DOTween's safe mode.
        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
