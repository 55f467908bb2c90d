// Stand-in for Unity UI's UnityEngine.UI.Text (the engine is not here): the game only declares a field of this type.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
    }
}
