/*
 * Fills one row of a character record list from a RecordManager_In: crown and character sprites,
 * rank text, point/time text, and an optional open button. Init sets up the row and leaves its
 * background in the inactive system color. SetColor later switches that background between the
 * active and inactive colors. Both colors come from the shared GameManager.Ins system color
 * master. GetBook hands the button object to callers.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
#pragma warning disable CS0108
/// <summary>
/// キャラ記録一覧の 1 行を構築するマネージャー。
/// </summary>
public class RecordManager : MonoBehaviour
{
    // 王冠画像
    [SerializeField] private GameObject _imageCrown;
    // 順位テキスト
    [SerializeField] private GameObject _textRank;
    // キャラ画像
    [SerializeField] private GameObject _imageChara;
    // ポイント時間テキスト
    [SerializeField] private GameObject _textPointTime;
    // 開くボタン
    [SerializeField] private GameObject _buttonBook;
    /// <summary>
    /// 記録表示に必要な画像とテキストを設定する。
    /// </summary>
    /// <param name="recordManager_In">表示に使うスプライトとイベント。</param>
    public void Init(RecordManager_In recordManager_In)
    {
        _imageCrown.GetComponent<Image>().sprite = recordManager_In.Crown;

        _imageChara.GetComponent<Image>().sprite = recordManager_In.Chara;

        // A rank of -1 leaves the rank text blank, while any other value, including 0, is printed
        // as a number.
        if (recordManager_In.Rank == -1)
        {
            _textRank.GetComponent<TextMeshProUGUI>().text = "";
        }
        else
        {
            _textRank.GetComponent<TextMeshProUGUI>().text = recordManager_In.Rank.ToString();
        }

        _textPointTime.GetComponent<TextMeshProUGUI>().text = recordManager_In.textPointTime.ToString();

        // The crown sprite has already been assigned above; when it is null, the image is made
        // transparent with the alpha-zero system color rather than being deactivated.
        if (recordManager_In.Crown == null)
        {
            _imageCrown.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemAlphaZero;
        }

        // With a Book event, clicking the button invokes it; without one, the whole button object
        // is hidden.
        if (recordManager_In.Book != null)
        {
            _buttonBook.GetComponent<Button>().RemoveAllAndAddListener(() =>
            {
                recordManager_In.Book.Invoke();
            });
        }
        else
        {
            _buttonBook.SetActive(false);
        }

        // Init always ends on the inactive color, so a row shows as active only after
        // SetColor(true).
        base.gameObject.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemRecordInactive;
    }
    /// <summary>
    /// 行のアクティブ/非アクティブ表示色を変更する。
    /// </summary>
    /// <param name="flg">アクティブ表示なら true。</param>
    public void SetColor(bool flg)
    {
        if (flg)
        {
            base.gameObject.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemRecordActive;
        }
        else
        {
            base.gameObject.GetComponent<Image>().color = GameManager.Ins.systemVariableMaster.SystemColor.SystemRecordInactive;
        }
    }
    /// <summary>
    /// 開くボタンの GameObject を取得する。
    /// </summary>
    /// <returns>ボタンの GameObject。</returns>
    public GameObject GetBook()
    {
        return _buttonBook;
    }
    /// <summary>
    /// Input data for Init. Rank defaults to 0, which would display "0", so callers pass -1 to hide
    /// it. textPointTime defaults to an empty string.
    /// </summary>
    public class RecordManager_In
    {
        public Sprite Crown;
        public int Rank;
        public Sprite Chara;
        public UnityEvent Book;
        public string textPointTime = "";
    }
}
