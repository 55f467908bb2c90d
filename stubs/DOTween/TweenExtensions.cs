// Stand-in for DOTween's DG.Tweening.TweenExtensions (the library is not here): Play and Kill. As in DOTween they
// accept a null or finished tween and do nothing with it, and they are ignored on a tween nested in a sequence.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t == null || !t.isActive || t.isSequenced) return t;
            t.isPlaying = true;
            return t;
        }

        // Stops the tween where it is, without calling OnComplete.
        public static void Kill(this Tween t)
        {
            if (t == null || !t.isActive || t.isSequenced) return;
            TweenManager.Kill(t);
        }
    }
}
