/*
 * Shows a guild button's icon and name. Awake looks up the object named GameManager and caches its
 * system variable master and save data. Initialized stores the given GiludButtanManager_In in
 * IconViewData and copies its sprite and name into the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UniRx.Triggers;
using UnityEngine.EventSystems;
using CALBETEC;
using DG.Tweening;
using DamageNumbersPro;
using UniRx;
using Cysharp.Threading.Tasks;

/// <summary>
/// utilityManager - ガードユーティリティボタンサブ処理
/// </summary>
namespace GUILDBUTTAN
{
    //アイコン処理案内マネージャー
    public class GiludButtanManager : MonoBehaviour
    {
        // 内部参照用
        GameManager _gameManager;
        SYS.SystemVariableMaster _systemMaster;
        SaveData _saveData;
        GameObject _activeFx;
        GameObject _preActiveFx;

        //イベント登録用
        public GiludButtanManager_In IconViewData { get; set; }

        //参照UI
        [SerializeField] GameObject _textName;
        [SerializeField] GameObject _imageIcon;



        private void Awake()
        {
            // Find searches by name, so an object called GameManager must exist when this
            // component wakes; otherwise GetComponent is called on null.
            GameObject gameObject = GameObject.Find("GameManager");
            _gameManager = gameObject.GetComponent<GameManager>();
            _systemMaster = _gameManager.systemVariableMaster;
            _saveData = _gameManager.GetSaveData();

        }


        public void Initialized(GiludButtanManager_In iconViewData)
        {
            // The whole input object is kept, including Status, which this method does not apply
            // to the UI.
            IconViewData = iconViewData;

            //内容差し替え
            _imageIcon.GetComponent<Image>().sprite = iconViewData.IconSprite;
            _textName.GetComponent<TextMeshProUGUI>().text = iconViewData.Name;

        }

    }

    /// <summary>
    /// 入力　アイコン案内マネージャー
    /// </summary>
    public class GiludButtanManager_In
    {
        //アイコン
        public Sprite IconSprite;
        //名前（内容
        public string Name;

        //アイコンステータスフラグ
        public ICON.EICONSTATUS Status;
    }
}
