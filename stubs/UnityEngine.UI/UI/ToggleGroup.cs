// Stand-in for Unity UI's UnityEngine.UI.ToggleGroup (the engine is not here): the game only looks the component up.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
    }
}
