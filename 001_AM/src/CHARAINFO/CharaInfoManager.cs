using System.Collections.Generic;
using System.Linq;
using CALBETEC;
using CALBETEC.UI;
using CHAR;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CHARAINFO
{
    /// <summary>
    /// The guild's bookshelf entry: one button per playable character, and the chosen character's
    /// saved lacrymas shown on the bookshelf screen in view mode (where covers can be set).
    /// </summary>
    public class CharaInfoManager : SingletonMonoBehaviour<CharaInfoManager>
    {
        [SerializeField] private GameObject _textTitle;
        /// <summary>
        /// One character: a Button whose Image shows the face, with a TextMeshProUGUI name among
        /// its children.
        /// </summary>
        [SerializeField] private GameObject _charaButtonPrefab;
        [SerializeField] private GameObject _content;
        [SerializeField] private GameObject _button_Cancel;

        private CharaInfoManager_in _charaInfoManager_In;
        private SaveData _saveData;
        private List<GameObject> _charaObjects = new List<GameObject>();
        private GameObject _prevSelectedObj;

        public void Initialized(CharaInfoManager_in charaInfoManager_In)
        {
            // Turned back off in ScreenClose.
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true);
            _charaInfoManager_In = charaInfoManager_In;
            _saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            SetText();
            CreateCharaButtons();

            GetButton(_button_Cancel).RemoveAllAndAddListener(() => { TouchScreenClose(); });
            SetShortCut();

            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
            if (_charaObjects.Count > 0)
            {
                GetButton(_charaObjects[0]).Select();
            }
        }

        private void SetText()
        {
            GetText(_textTitle).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_BOOKSHELF);
        }

        /// <summary>
        /// The buttons follow the order of PlayableCharacters. A character missing from the chara
        /// master gets a button without a face.
        /// </summary>
        private void CreateCharaButtons()
        {
            foreach (var obj in _charaObjects)
            {
                Destroy(obj);
            }
            _charaObjects.Clear();

            foreach (var charaData in _saveData.PlayableCharacters)
            {
                var target = charaData;
                var chara = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(c => c.ID == target.PlayerData.eCHARAID);

                var obj = Instantiate(_charaButtonPrefab);
                obj.transform.SetParent(_content.transform);
                obj.transform.localScale = new Vector3(1, 1, 1);
                if (chara != null)
                {
                    obj.GetComponent<Image>().sprite = chara.IMGFACE;
                }
                obj.GetComponentInChildren<TextMeshProUGUI>(true).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, target.PlayerData.eCHARAID.ToString());

                GetButton(obj).RemoveAllAndAddListener(() => { OpenBookShelf(target); });
                SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(obj, (_) => { GetButton(obj).Select(); });
                _charaObjects.Add(obj);
            }

            _charaObjects.Select(GetButton).SetHorizontalNavigation(SelectableUtility.SelectionWrapMode.Repeat);
        }

        /// <summary>
        /// The bookshelf opens over this screen, which takes no input until the shelf's end event
        /// gives it back, with the character selected again.
        /// </summary>
        private void OpenBookShelf(CharaData charaData)
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_OPEN);
            SubScreenInitialize(true);

            BookShelfManager_in bookShelfManager_In = new BookShelfManager_in();
            bookShelfManager_In.EBook = EBookShelfMode.VIEWMODE;
            bookShelfManager_In.GrowCharaData = charaData;
            bookShelfManager_In.endEvent = new UnityEvent();
            bookShelfManager_In.endEvent.AddListener(() =>
            {
                SubScreenInitialize(false);
            });

            SingletonMonoBehaviour<GameManager>.Ins.OpenBookShelfScreen(bookShelfManager_In);
        }

        /// <summary>
        /// true blocks this screen under a sub-screen and remembers the selection; false gives the
        /// input back, rebuilds the shortcuts and selects the remembered object again.
        /// </summary>
        public void SubScreenInitialize(bool flg)
        {
            if (flg)
            {
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
                SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
                gameObject.GetComponent<CanvasGroup>().interactable = false;
                gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
                _prevSelectedObj = EventSystem.current.currentSelectedGameObject;
            }
            else
            {
                gameObject.GetComponent<CanvasGroup>().interactable = true;
                gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
                SetShortCut();
                if (_prevSelectedObj != null)
                {
                    SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
                    _prevSelectedObj.GetComponent<Button>().Select();
                }
            }
        }

        public void SetShortCut()
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1f, () => { TouchScreenClose(); });
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetScreen(COMDATA.ESCREEN.CHARAINFO);
        }

        private void TouchScreenClose()
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            ScreenClose();
        }

        /// <summary>
        /// Undoes SwithcDepth(true) from Initialized. The caller's EndEvent runs before GameManager
        /// closes the screen.
        /// </summary>
        private void ScreenClose()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
            _charaInfoManager_In.EndEvent.Invoke();
            SingletonMonoBehaviour<GameManager>.Ins.CloseCharaInfoScreen();
        }

        private Button GetButton(GameObject obj)
        {
            return obj?.GetComponent<Button>();
        }

        private TextMeshProUGUI GetText(GameObject obj)
        {
            return obj?.GetComponent<TextMeshProUGUI>();
        }
    }
}
