// Stand-in for TextMesh Pro's TMPro.TMP_FontAsset (the library is not here): a font, known by its name; no glyphs here.
namespace TMPro
{
    public class TMP_FontAsset : TMP_Asset
    {
    }
}
