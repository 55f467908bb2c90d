// Stand-in for DOTween's DG.Tweening.TweenCallback (the library is not here): the callbacks tweens and sequences call.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
