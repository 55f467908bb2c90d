// Stand-in for Unity UI's UnityEngine.UI.VerticalLayoutGroup (the engine is not here).
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }
}
