// Stand-in for DOTween's DG.Tweening.Tweener (the library is not here): a tween of one value. On its first move it
// reads the start value and keeps a setter that takes the eased fraction (0 = start, 1 = end value).
using System;

namespace DG.Tweening
{
    public class Tweener : Tween
    {
        readonly Func<Action<float>> _startup;
        Action<float> _apply;

        internal Tweener(float duration, UnityEngine.Object target, Func<Action<float>> startup)
        {
            this.duration = duration;
            this.target = target;
            easeType = Ease.OutQuad;
            _startup = startup;
            TweenManager.Add(this);
        }

        internal override void Startup() { _apply = _startup(); }

        internal override void ApplyAt(float loopTime, bool loopRestarted) { _apply(Eased(loopTime)); }
    }
}
