using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// 能力の消費天命石 1 件を表示するマネージャー。
/// </summary>
public class RestCostManager : MonoBehaviour
{
    // 状態異常アイコン
    [SerializeField] private GameObject _imageStatusIcon;
    // 消費天命石数
    [SerializeField] private GameObject _textCostNum;

    private LA.LacrimaMaster _lacrimaMaster = default;
    /// <summary>
    /// このコストの天命石 ID。
    /// </summary>
    public LA.ELACRIMAID _eLACRIMAID { get; set; } = default;
    /// <summary>
    /// 消費天命石のアイコンと数を設定する。
    /// </summary>
    /// <param name="eLACRIMAID">天命石 ID。</param>
    /// <param name="sprite">状態異常スプライト。</param>
    /// <param name="num">消費数。</param>
    public void Initialized(LA.ELACRIMAID eLACRIMAID, Sprite sprite, int num)
    {
        // Colors are not reset here, so colors set earlier by the Change methods remain.
        _eLACRIMAID = eLACRIMAID;
        _imageStatusIcon.GetComponent<Image>().sprite = sprite;
        // The count is shown as plain integer text, with no grouping or padding.
        _textCostNum.GetComponent<TextMeshProUGUI>().text = num.ToString();
    }
    /// <summary>
    /// 消費数テキストの色を変更する。
    /// </summary>
    /// <param name="color">テキスト色。</param>
    public void ChangeCostTextColor(Color color)
    {
        // Only the count text changes, and the icon keeps its own color.
        _textCostNum.GetComponent<TextMeshProUGUI>().color = color;
    }
    /// <summary>
    /// 状態異常アイコンの色を変更する。
    /// </summary>
    /// <param name="color">アイコン色。</param>
    public void ChangeIconColor(Color color)
    {
        _imageStatusIcon.GetComponent<Image>().color = color;
    }
}
