using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dark panel behind the tutorial spots; the spot masks are its children.
/// </summary>
public class TutorialMaskManager : MonoBehaviour
{
    [SerializeField] private Image _imagePanel;

    /// <summary>
    /// Sets how dark the panel is: alpha 0 leaves the screen clear, 1 covers it entirely. The
    /// panel keeps its own colour.
    /// </summary>
    public void SetColor(float alpha)
    {
        var color = _imagePanel.color;
        color.a = alpha;
        _imagePanel.color = color;
    }
}
