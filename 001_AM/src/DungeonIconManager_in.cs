using UnityEngine;

/// <summary>
/// What a quest icon on the quest board shows: its paper, its icon and its animation.
/// </summary>
public class DungeonIconManager_in
{
    public Sprite UiIconImage;
    public Sprite IconImage;
    public RuntimeAnimatorController animatorController;
}
