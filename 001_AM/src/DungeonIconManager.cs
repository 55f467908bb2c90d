using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One quest icon on the character select's quest board: the quest paper, the quest's own icon
/// over it, and the icon's animation.
/// </summary>
public class DungeonIconManager : MonoBehaviour
{
    [SerializeField] private Image _imagePaper;
    [SerializeField] private Image _imageIcon;
    [SerializeField] private Animator _animator;

    public void Initialize(DungeonIconManager_in dungeonIconManager_In)
    {
        _imagePaper.sprite = dungeonIconManager_In.UiIconImage;

        // A quest without an icon shows the paper alone.
        _imageIcon.sprite = dungeonIconManager_In.IconImage;
        _imageIcon.gameObject.SetActive(dungeonIconManager_In.IconImage != null);

        // Without a controller of its own the icon keeps the prefab's animation.
        if (dungeonIconManager_In.animatorController != null)
        {
            _animator.runtimeAnimatorController = dungeonIconManager_In.animatorController;
        }
    }
}
