// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI (the library is not here): the UI text component.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
