// Stand-in for Unity UI's UnityEngine.UI.CanvasScaler (the engine is not here): a file names it in a `using static`
// and uses none of its members.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
    }
}
