using UnityEngine;

/// <summary>
/// A magic effect drawn for the party's side; an enemy's cast turns it to face the party.
/// </summary>
public class EffectManager : MonoBehaviour
{
    public void EnemyInit()
    {
        var scale = transform.localScale;
        scale.x = -scale.x;
        transform.localScale = scale;
    }
}
