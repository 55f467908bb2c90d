// Stand-in for DOTween's enums DG.Tweening.Ease, PathType, PathMode, RotateMode and LinkBehaviour (the library is not
// here): only the values the game names, with DOTween's numbers.
namespace DG.Tweening
{
    public enum Ease
    {
        Linear = 1,
        InSine = 2,
        OutSine = 3,
        InQuad = 5,
        OutQuad = 6,
        InCubic = 8,
        OutCubic = 9,
        InQuart = 11,
        InOutQuart = 13,
        OutQuint = 15,
        InExpo = 17,
        InCirc = 20,
        OutCirc = 21,
        InOutCirc = 22,
        OutElastic = 24,
        OutBack = 27,
    }

    public enum PathType
    {
        CatmullRom = 1,
    }

    public enum PathMode
    {
        Full3D = 1,
    }

    public enum RotateMode
    {
        FastBeyond360 = 1,
    }

    public enum LinkBehaviour
    {
        PauseOnDisablePlayOnEnable = 1,
    }
}
