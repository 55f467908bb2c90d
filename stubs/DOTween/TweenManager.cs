// Stand-in for DOTween's TweenManager and DOTweenComponent (the library is not here): the playing tweens, moved on by
// Time.deltaTime once a frame on UnityEngine.FrameLoop.Ticked. A tween whose target was destroyed, or whose value
// can't be read or set, is killed without callbacks (DOTween's safe mode); SetLink pauses and resumes a tween with
// its GameObject and kills it when that is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        static readonly List<Tween> _tweens = new List<Tween>();
        static bool _hooked;

        internal static void Add(Tween tween)
        {
            if (!_hooked) { FrameLoop.Ticked += Update; _hooked = true; }
            _tweens.Add(tween);
        }

        internal static void Remove(Tween tween) { _tweens.Remove(tween); }

        internal static void Kill(Tween tween)
        {
            tween.isActive = false;
            tween.isPlaying = false;
            _tweens.Remove(tween);
        }

        // Tweens made while this runs start moving on the next frame.
        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (var tween in _tweens.ToArray())
            {
                if (!tween.isActive || tween.isSequenced) continue;
                if (!ReferenceEquals(tween.target, null) && tween.target == null) { Kill(tween); continue; }
                if (!ReferenceEquals(tween.linkTarget, null) && !ApplyLink(tween)) continue;
                if (!tween.isPlaying) continue;

                try { tween.MoveTo(tween.elapsed + dt); }
                catch (Exception e)
                {
                    // A missing or null target: as in DOTween's safe mode, a warning, and the tween is killed.
                    Debug.LogWarning("DOTween: a tween's target or value is missing; the tween is killed. " + e.Message);
                    Kill(tween);
                    continue;
                }
                if (tween.isComplete && tween.isActive) Kill(tween);
            }
        }

        // False when the link killed the tween.
        static bool ApplyLink(Tween tween)
        {
            if (tween.linkTarget == null) { Kill(tween); return false; }
            bool active = tween.linkTarget.activeInHierarchy;
            if (active != tween.linkTargetWasActive)
            {
                tween.linkTargetWasActive = active;
                // LinkBehaviour.PauseOnDisablePlayOnEnable
                tween.isPlaying = active;
            }
            return true;
        }
    }
}
