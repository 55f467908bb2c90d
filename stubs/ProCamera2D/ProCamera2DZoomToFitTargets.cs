// Stand-in for ProCamera2D's Com.LuisPedroFonseca.ProCamera2D.ProCamera2DZoomToFitTargets (the library is not here):
// the game only enables and disables it.
namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DZoomToFitTargets : BasePC2D
    {
    }
}
