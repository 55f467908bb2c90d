/*
 * Shows a notice panel that removes itself. Awake caches the system variable master. Init then
 * fills the title, icon and name from a GimmickBoardManager_In, switches to the counter effect and
 * guard line color when the title holds the <sprite=0> tag, and shrinks the name text for Thai.
 * Finally it fades the CanvasGroup to zero and destroys the object. Init relies on Awake having
 * run and on the CanvasGroup, TextMeshProUGUI and Image components being present.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SYS;


namespace GBOARD
{
    /// <summary>
    /// 掲示板ガジェットインターフェース
    /// </summary>
    public class GimmickBoardManager : MonoBehaviour
    {
        //参照UI
        [SerializeField] GameObject _textAchiveTitle;
        [SerializeField] GameObject _textName;
        [SerializeField] GameObject _Icon;
        [SerializeField] GameObject _line;
        [SerializeField] GameObject _fxCHARGE;
        [SerializeField] GameObject _fxCOUNTER;
        
        //　内部参照用
        private SYS.SystemVariableMaster _systemVariable;

        private void Awake()
        {
            _systemVariable = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster;

        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(GimmickBoardManager_In viewData)
        {
            //モーダル回収
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayTips();

            Debug.Log("GimmickBoardManager Init()");

            //内容差し替え
            _textAchiveTitle.GetComponent<TextMeshProUGUI>().text = viewData.Title;
            _Icon.GetComponent<Image>().sprite = viewData.Icon;
            _textName.GetComponent<TextMeshProUGUI>().text = viewData.Name;

            //ガード、カウンター用は色違いを吐かせる
            if (viewData.Title.Contains("<sprite=0>"))
            {
                // Only this branch touches the effects, so in every other case _fxCHARGE and
                // _fxCOUNTER keep whatever active state the prefab gave them.
                _fxCHARGE.SetActive(false);
                _fxCOUNTER.SetActive(true);

                _line.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorMagicValue_Guard;
            }

            //THAIの時に名前の文字数が多いと見切れるので小さい文字サイズに設定する
            if (SingletonMonoBehaviour<GameManager>.Ins.LANG == COMDATA.ELANG.THAI)
            {
                _textName.GetComponent<TextMeshProUGUI>().fontSizeMax = 11;
                _textName.GetComponent<TextMeshProUGUI>().lineSpacing = -30;
            }

            //フェードアウト
            gameObject.GetComponent<CanvasGroup>().DOFade(0, _systemVariable.AchieveVarivable.WaitTime).SetEase(_systemVariable.AchieveVarivable.eASE).OnComplete(() =>
            {

                Destroy(this.gameObject);
            });
        }
    }

    /// <summary>
    /// 入力　掲示板ガジェット
    /// </summary>
    public class GimmickBoardManager_In
    {
        //アイコン
        public Sprite Icon;
        //タイトル（アチーブ
        public string Title;
        //名前（内容
        public string Name;
    }
}
