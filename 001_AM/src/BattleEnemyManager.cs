using UnityEngine;

/// <summary>
/// The idle sway of a fighter on the battle field: while it is not acting (blnAction) and not
/// being shaken (SDflg), it floats up and down around where it stands. Also gives the enemy sprite
/// its battle material.
/// </summary>
public class BattleEnemyManager : MonoBehaviour
{
    [SerializeField] private Material _enemyMaterial;
    [SerializeField] private float _swayHeight = 4f;
    [SerializeField] private float _swayPeriod = 2f;

    private bool _blnAction;
    private Vector3 _basePosition;
    private float _swayTime;

    /// <summary>
    /// True while the fighter acts (its moves are tweened); the sway stops and starts again from
    /// wherever the action leaves it.
    /// </summary>
    public bool blnAction
    {
        get { return _blnAction; }
        set
        {
            if (_blnAction && !value)
            {
                _basePosition = transform.localPosition;
                _swayTime = 0f;
            }
            _blnAction = value;
        }
    }

    /// <summary>
    /// Set while a cut scene shakes the fighter; the sway keeps off from then on.
    /// </summary>
    public bool SDflg { get; set; }

    void Start()
    {
        _basePosition = transform.localPosition;
    }

    void Update()
    {
        if (_blnAction || SDflg || _swayPeriod <= 0f)
        {
            return;
        }
        _swayTime += Time.deltaTime;
        float offset = Mathf.Sin(_swayTime * 2f * (float)System.Math.PI / _swayPeriod) * _swayHeight;
        transform.localPosition = _basePosition + new Vector3(0f, offset, 0f);
    }

    public void SetEnemyMaterial()
    {
        GetComponent<SpriteRenderer>().material = _enemyMaterial;
        _basePosition = transform.localPosition;
    }
}
