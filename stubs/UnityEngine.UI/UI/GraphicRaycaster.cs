// Stand-in for Unity UI's UnityEngine.UI.GraphicRaycaster (the engine is not here): the game only enables and
// disables it; there are no raycasts here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
