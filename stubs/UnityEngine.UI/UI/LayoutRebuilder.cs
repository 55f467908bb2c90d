// Stand-in for Unity UI's UnityEngine.UI.LayoutRebuilder (the engine is not here). There is no layout engine here
// (no fonts to measure text with), so a rebuild leaves every RectTransform as it was set.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
