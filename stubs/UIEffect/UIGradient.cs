// Stand-in for UIEffect's Coffee.UIExtensions.UIGradient (the library is not here): a colour gradient over a UI
// graphic; the game only enables and disables it.
using UnityEngine.UI;

namespace Coffee.UIExtensions
{
    public class UIGradient : BaseMeshEffect
    {
    }
}
