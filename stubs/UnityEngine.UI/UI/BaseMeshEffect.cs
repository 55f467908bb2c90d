// Stand-in for Unity UI's UnityEngine.UI.BaseMeshEffect (the engine is not here): the base of UI mesh effects
// (UIEffect's UIShiny and UIGradient); there is no mesh here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
    }
}
