// Stand-in for TextMesh Pro's TMPro.TextAlignmentOptions (the library is not here): the values used, with TMP's
// numbers (horizontal flag | vertical flag); TopLeft is TMP's default.
namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        Center = 514,
        BottomLeft = 1025,
        BottomRight = 1028,
    }
}
