// Stand-in for DOTween's DG.Tweening.DOTween (the library is not here): the entry point the game calls, Sequence().
namespace DG.Tweening
{
    public class DOTween
    {
        // An empty sequence, playing; filled with Append, Join, AppendInterval and AppendCallback.
        public static Sequence Sequence() => new Sequence();
    }
}
