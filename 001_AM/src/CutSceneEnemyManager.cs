using UnityEngine;

/// <summary>
/// An enemy placed in a cut scene: gives its sprite the enemy material.
/// </summary>
public class CutSceneEnemyManager : MonoBehaviour
{
    [SerializeField] private Material _enemyMaterial;

    public void SetEnemyMaterial()
    {
        GetComponent<SpriteRenderer>().material = _enemyMaterial;
    }
}
