using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One plate of an enemy's announced action: the magic's icon, the damage it will do (attacks
/// only), a mark when it hits the whole party, and the glow of special attacks. Keeps its input
/// so the status panel can show the action's description.
/// </summary>
public class BehaviorPredictionPanelManager : MonoBehaviour
{
    [SerializeField] private Image _imageMagicIcon;
    [SerializeField] private TextMeshProUGUI _textValue;
    [SerializeField] private GameObject _imageRange;
    [SerializeField] private GameObject _spFx;

    private BehaviorPredictionPanel_in _behaviorPredictionPanel_In;

    public void Init(BehaviorPredictionPanel_in behaviorPredictionPanel_In)
    {
        _behaviorPredictionPanel_In = behaviorPredictionPanel_In;
        _imageMagicIcon.sprite = behaviorPredictionPanel_In.MagicIcon;
        _textValue.gameObject.SetActive(behaviorPredictionPanel_In.Value > 0);
        _textValue.text = behaviorPredictionPanel_In.Value.ToString();
        _imageRange.SetActive(behaviorPredictionPanel_In.RangeFlg);
        _spFx.SetActive(behaviorPredictionPanel_In.SPfx);
        transform.localScale = Vector3.one;
    }

    public BehaviorPredictionPanel_in GetBehaviorPredictionPanel_In()
    {
        return _behaviorPredictionPanel_In;
    }
}
