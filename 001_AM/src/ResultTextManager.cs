using TMPro;
using UnityEngine;

/// <summary>
/// One row of the result score list: title, count with its unit, and points. ResultManager slides
/// it into place and calls PlayFX when it lands.
/// </summary>
public class ResultTextManager : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _textTitle;
    [SerializeField] private TextMeshProUGUI _textNum;
    [SerializeField] private TextMeshProUGUI _textUnit;
    [SerializeField] private TextMeshProUGUI _textPoint;
    /// <summary>
    /// Played when the row lands; carries a ParticleSystem.
    /// </summary>
    [SerializeField] private GameObject _fx;

    public void Initialized(ResultTextManager_In resultTextManager_In)
    {
        _textTitle.text = resultTextManager_In.str_PointTitleName;
        _textPoint.text = resultTextManager_In.str_TotalPoint;
        // The total row has points only; the count and unit are left empty.
        if (resultTextManager_In.totalflg)
        {
            _textNum.text = "";
            _textUnit.text = "";
        }
        else
        {
            _textNum.text = resultTextManager_In.str_Num;
            _textUnit.text = resultTextManager_In.str_Unit;
        }
    }

    public void PlayFX()
    {
        _fx.GetComponent<ParticleSystem>().Play();
    }
}
