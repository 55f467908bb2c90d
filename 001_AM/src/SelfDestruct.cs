using UnityEngine;

/// <summary>
/// Destroys its object selfdestruct_in seconds after it was made (the timer may be changed while
/// it runs).
/// </summary>
public class SelfDestruct : MonoBehaviour
{
    public float selfdestruct_in = 2f;

    private float _elapsed;

    void Update()
    {
        _elapsed += Time.deltaTime;
        if (_elapsed >= selfdestruct_in)
        {
            Destroy(gameObject);
        }
    }
}
