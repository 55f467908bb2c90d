using System.Collections.Generic;
using System.Linq;
using CALBETEC;
using CALBETEC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TUT
{
    /// <summary>
    /// The help screen: one page per tutorial the save data holds, in the tutorial master's order,
    /// paged left and right. A page shown is marked as read.
    /// </summary>
    public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
    {
        [SerializeField] private GameObject _textName;
        [SerializeField] private GameObject _textDesc;
        [SerializeField] private GameObject _textPage;
        [SerializeField] private GameObject _button_Left;
        [SerializeField] private GameObject _button_Right;
        [SerializeField] private GameObject _button_Cancel;

        private TutorialManager_in _tutorialManager_In;

        /// <summary>
        /// The pages that can be shown, in display order.
        /// </summary>
        private List<TUTORIALID> _pages = new List<TUTORIALID>();
        private int _pageIndex;

        public void Initialized(TutorialManager_in tutorialManager_In)
        {
            _tutorialManager_In = tutorialManager_In;
            var saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            _pages.Clear();
            if (_tutorialManager_In.NOT_SELECT)
            {
                _pages.Add(_tutorialManager_In.STARTID);
            }
            else
            {
                // Only the tutorials already added to the save data have a page. Entries with the
                // same SortKey keep their master order.
                _pages.AddRange(SingletonMonoBehaviour<GameManager>.Ins.tutorialMaster.Tutorials
                    .Where(t => saveData.tutorials.Exists(s => s.ID == t.ID))
                    .OrderBy(t => t.SortKey)
                    .Select(t => t.ID));
            }

            // TR_NONE, or an ID without a page, opens on the first page.
            _pageIndex = _pages.IndexOf(_tutorialManager_In.STARTID);
            if (_pageIndex < 0)
            {
                _pageIndex = 0;
            }

            // Paging exists only with more than one page to show.
            bool paging = _pages.Count > 1;
            _button_Left.SetActive(paging);
            _button_Right.SetActive(paging);

            var buttons = new List<Button>();
            if (paging) buttons.Add(GetButton(_button_Left));
            buttons.Add(GetButton(_button_Cancel));
            if (paging) buttons.Add(GetButton(_button_Right));
            buttons.SetHorizontalNavigation(SelectableUtility.SelectionWrapMode.Repeat);

            ShowPage();
            SetShortCut();

            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
            GetButton(_button_Cancel).Select();
        }

        /// <summary>
        /// ショートカットセット
        /// </summary>
        public void SetShortCut()
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            // The prompts hand their actions to the buttons, so pressing a button and its input
            // do the same.
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CLOSE.ToString()), false, false, "", false, false, false, 1f, () => { TouchClose(); });
            if (_pages.Count > 1)
            {
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Left, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_PREVIOUSPAGE.ToString()), false, false, "", false, false, false, 1f, () => { TouchPage(false); });
                SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Right, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_NEXTPAGE.ToString()), false, false, "", false, false, false, 1f, () => { TouchPage(true); });
            }
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetScreen(COMDATA.ESCREEN.TUTORIAL);
        }

        /// <summary>
        /// Wraps around: right from the last page goes to the first, left from the first to the
        /// last.
        /// </summary>
        private void TouchPage(bool next)
        {
            if (_pages.Count <= 1) return;
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.BOOK_PAGE);
            _pageIndex += next ? 1 : -1;
            if (_pageIndex >= _pages.Count) _pageIndex = 0;
            if (_pageIndex < 0) _pageIndex = _pages.Count - 1;
            ShowPage();
        }

        private void ShowPage()
        {
            if (_pages.Count == 0)
            {
                GetText(_textName).text = "";
                GetText(_textDesc).text = "";
                GetText(_textPage).text = "0/0";
                return;
            }

            var id = _pages[_pageIndex];
            GetText(_textName).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, id.ToString());
            GetText(_textDesc).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_D(COMDATA.ESTRINGTABLE.INPUT, id.ToString());
            GetText(_textPage).text = (_pageIndex + 1).ToString() + "/" + _pages.Count.ToString();

            var state = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().tutorials.Find(t => t.ID == id);
            if (state != null)
            {
                state.Read = true;
            }
        }

        /// <summary>
        /// The screen is closed before EndEvent runs, so the caller's handlers find their own
        /// screen on top again. The caller plays the closing sound.
        /// </summary>
        private void TouchClose()
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            SingletonMonoBehaviour<GameManager>.Ins.CloseTutorialScreen();
            _tutorialManager_In.EndEvent?.Invoke();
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
