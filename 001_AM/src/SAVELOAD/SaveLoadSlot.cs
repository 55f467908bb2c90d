/*
 * Fills in one save-slot panel. Awake loads the localized label texts, and the caller then runs
 * initialized with a SaveLoadSlotManager_in describing the slot. A new-game slot shows only the
 * new-game and slot labels. An existing save shows its rank, achievement count and play time, plus
 * one stacked face image per sprite added under the grid layout. The stored slot number and
 * new-game flag are read back later through the getters, together with the selection indicator and
 * the delete button.
 */
using COMDATA;
using Cysharp.Threading.Tasks;
using CALBETEC.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SAVELOAD
{
    /// <summary>
    /// Input for initialized. PlayTime is in seconds, because it is passed as the seconds argument
    /// of a TimeSpan. Sprites, Rank, AchiveCount and PlayTime are only used when NewGameFlg is
    /// false.
    /// </summary>
    public class SaveLoadSlotManager_in
    {
        public bool NewGameFlg = false;
        public int Slot;
        public List<Sprite> Sprites = new List<Sprite>();

        public int PlayTime = 0;
        public int Rank = 0;
        public int AchiveCount = 0;
        public bool SetLayoutSize = false;
    }

    public class SaveLoadSlotManager : MonoBehaviour
    {
        #region Data
        [SerializeField] GameObject _textRankLabel;
        [SerializeField] GameObject _textRank;
        [SerializeField] GameObject _textPlayTimeLabel;
        [SerializeField] GameObject _textPlayTime;
        [SerializeField] GameObject _textSlotLable;
        [SerializeField] GameObject _textSlotNumber;
        [SerializeField] GameObject _textAChiveLogo;
        [SerializeField] GameObject _textAChiveCount;
        [SerializeField] GameObject _gridLayout;
        [SerializeField] GameObject _textNewGame;

        [SerializeField] GameObject _facePleatPrefab;
        [SerializeField] ButtonIndicatorController _selectSlot = null;

        [SerializeField] int Slot { get; set; }

        [SerializeField] bool NewGame { get; set; } = false;
        [SerializeField] GameObject _deleteButton;
        #endregion

        #region GetData
        public ButtonIndicatorController GetButtonIndicatorController()
        {
            return _selectSlot;
        }
        public GameObject GetDeleteButton()
        {
            return _deleteButton;
        }
        public int GetSlot()
        {
            return this.Slot;
        }
        public bool GetNewGameFlg()
        {
            return this.NewGame;
        }
        #endregion

        #region GameSystemMethod
        /// <summary>
        /// The slot label set here is appended to by initialized, so Awake has to run before
        /// initialized is called.
        /// </summary>
        private void Awake()
        {
            _textPlayTimeLabel.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_E_PLAYTIME);
            _textSlotLable.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_E_SLOT);
            _textRankLabel.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_E_RANK);
            _textNewGame.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SL_E_NEWGAME);
        }
        /// <summary>
        /// Each call appends the slot number to the slot label again, so a second call on the same
        /// panel produces text like "Slot 1 1".
        /// </summary>
        public void initialized(SaveLoadSlotManager_in saveLoadSlotManager_In)
        {
            _textSlotNumber.GetComponent<TextMeshProUGUI>().text = "";
            _textSlotLable.GetComponent<TextMeshProUGUI>().text += " " + saveLoadSlotManager_In.Slot;
            this.Slot = saveLoadSlotManager_In.Slot;

            if (saveLoadSlotManager_In.NewGameFlg)
            {
                this.NewGame = true;
                _textNewGame.SetActive(true);
                _textPlayTimeLabel.SetActive(false);
                _textSlotLable.SetActive(true);
                _textRankLabel.SetActive(false);
                _textAChiveLogo.SetActive(false);
                _textAChiveCount.SetActive(false);
            }
            else
            {
                this.NewGame = false;
                _textNewGame.SetActive(false);
                _textRank.GetComponent<TextMeshProUGUI>().text = saveLoadSlotManager_In.Rank.ToString();
                _textAChiveCount.GetComponent<TextMeshProUGUI>().text = saveLoadSlotManager_In.AchiveCount.ToString();


                Debug.Log("TIME_Float:" + saveLoadSlotManager_In.PlayTime);
                // The hours are printed from TotalHours rather than the span's format, so play
                // time over a day does not wrap. For example, 3725 seconds gives "01:02:05", and
                // 90000 seconds gives "25:00:00".
                System.TimeSpan span = new System.TimeSpan(0, 0, saveLoadSlotManager_In.PlayTime);
                _textPlayTime.GetComponent<TextMeshProUGUI>().text = ((int)span.TotalHours).ToString("00") + span.ToString(@"\:mm\:ss");
                Debug.Log("TIME_Text:" + _textPlayTime.GetComponent<TextMeshProUGUI>().text);

                // Each sprite gets a holder laid out by the grid. Inside it, a tinted copy of the
                // sprite is offset by (5,-5) as a backing, and the plain sprite is added later, so
                // it draws on top at the origin.
                foreach (Sprite sprite in saveLoadSlotManager_In.Sprites)
                {
                    GameObject _parentBase = new GameObject();
                    GameObject _faceback = new GameObject();
                    GameObject _faceImage = new GameObject();

                    _parentBase.transform.SetParent(_gridLayout.transform);
                    _parentBase.AddComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemAlphaZero;
                    _faceback.transform.SetParent(_parentBase.transform);
                    // AddComponent<Image> swaps the plain Transform for a RectTransform, so the
                    // GetComponent<RectTransform> on the next line only works after this call.
                    _faceback.AddComponent<Image>().sprite = sprite;
                    _faceback.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
                    _faceback.transform.localPosition = new Vector3(5, -5);
                    _faceback.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
                    _faceImage.transform.SetParent(_parentBase.transform);
                    _faceImage.AddComponent<Image>().sprite = sprite;
                    _faceImage.GetComponent<RectTransform>().sizeDelta = new Vector2(120, 120);
                    _faceImage.transform.localPosition = Vector3.zero;
                }
            }

            // A negative horizontal spacing makes neighbouring face cells overlap by 56 units.
            // This runs for both new-game and saved slots.
            if (saveLoadSlotManager_In.SetLayoutSize)
            {
                _gridLayout.GetComponent<GridLayoutGroup>().spacing = new Vector2(-56, 0);
            }
        }
        #endregion
    }
}
