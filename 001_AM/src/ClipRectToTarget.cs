using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows this object's graphic only while it lies inside the target rectangle (a scroll view's
/// viewport), so icons scrolled out of the view are not drawn.
/// </summary>
public class ClipRectToTarget : MonoBehaviour
{
    public RectTransform target;

    void LateUpdate()
    {
        if (target == null)
        {
            return;
        }
        GetComponent<Graphic>().enabled = Overlaps(GetComponent<RectTransform>(), target);
    }

    private static bool Overlaps(RectTransform a, RectTransform b)
    {
        GetBounds(a, out float aMinX, out float aMinY, out float aMaxX, out float aMaxY);
        GetBounds(b, out float bMinX, out float bMinY, out float bMaxX, out float bMaxY);
        return aMinX < bMaxX && bMinX < aMaxX && aMinY < bMaxY && bMinY < aMaxY;
    }

    private static void GetBounds(RectTransform rectTransform, out float minX, out float minY, out float maxX, out float maxY)
    {
        var position = rectTransform.position;
        float width = rectTransform.rect.width;
        float height = rectTransform.rect.height;
        minX = position.x - rectTransform.pivot.x * width;
        minY = position.y - rectTransform.pivot.y * height;
        maxX = minX + width;
        maxY = minY + height;
    }
}
