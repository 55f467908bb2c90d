/*
 * Shows the selected command title and the total MP cost of the chosen spells during battle, and
 * hides itself while nothing is selected.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class MessageBattleInfoManager : MonoBehaviour
{
    [SerializeField] private GameObject _textTitle; // タイトルテキスト
    [SerializeField] private GameObject _MagicCost;
    [SerializeField] private OptionData _option;

    private SYS.SystemVariableMaster _systemVariableMaster;

    private void Awake()
    {
        // メッセージボックスは非表示にしておく
        this.gameObject.SetActive(false);

        this._systemVariableMaster = GameManager.Ins.systemVariableMaster;
    }

    /// <summary>
    /// メッセージビューの初期化
    /// </summary>
    public void InitMessage(COMDATA.EMESSAGETYPE msgtype)
    {
        // msgtype is not used here; the title is always the localized command-selection string.
        this._textTitle.GetComponent<TextMeshProUGUI>().text = UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BDUI_SELECTCOMMAND.ToString());
    }

    /// <summary>
    /// 演出付きでのコスト表記
    /// </summary>
    public void SetCost(COMDATA.EMESSAGETYPE msgtype, int cost, int selectmagiccount)
    {
        // A count of zero hides the box. Any other value, negative included, shows it.
        if (selectmagiccount == 0)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }

        int currentCost = 0;
        // The number currently shown is the animation's start value. Text that does not parse
        // counts as 0.
        int.TryParse(this._MagicCost.GetComponent<TextMeshProUGUI>().text,out currentCost);

        switch (msgtype)
        {
            case COMDATA.EMESSAGETYPE.READY:
                // READY counts up or down from the shown value to the new cost over 0.2 seconds.
                // BATTLE sets the value at once, and other types leave the text unchanged.
                this._MagicCost.GetComponent<TextMeshProUGUI>().DOCounter(currentCost, cost, 0.2f, true).SetEase(Ease.OutCirc);  //  ティッカー設定
                break;
            case COMDATA.EMESSAGETYPE.BATTLE:
                this._MagicCost.GetComponent<TextMeshProUGUI>().text = cost.ToString();
                break;
            default:
                break;
        }
    }

    public void Finish()
    {
        Destroy(this.gameObject);
    }
}
