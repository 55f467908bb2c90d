using UnityEngine;

/// <summary>
/// An enemy's status plate on the battle field; uiSelect marks the enemy that is targeted.
/// </summary>
public class BUIEnemyStatusManager : MonoBehaviour
{
    public GameObject uiSelect = null;
}
