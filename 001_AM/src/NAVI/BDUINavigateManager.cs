using System.Collections.Generic;
using System.Linq;
using CALBETEC;
using CALBETEC.UI;
using COMDATA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NAVI
{
    /// <summary>
    /// The detail (navigation) mode: the cursor walks left and right over the given objects
    /// (status icons, behaviour plates, amulets...) while the black-out panel covers the rest and
    /// the listed BDUI panels take no input. Closing gives the panels their input back, reselects
    /// the object that was selected before and runs the caller's end event.
    /// </summary>
    public class BDUINavigateManager : SingletonMonoBehaviour<BDUINavigateManager>
    {
        /// <summary>
        /// The button that opens the mode; while the mode is open it closes it.
        /// </summary>
        [SerializeField] private GameObject _buttonOpenNavi;
        /// <summary>
        /// Closes the mode (its shortcut is the close prompt).
        /// </summary>
        [SerializeField] private GameObject _buttonCloseNavi;

        private BDUINavigateManager_In _navigateIn;
        private List<GameObject> _naviObjects = new List<GameObject>();
        private bool _openFlg;

        public GameObject GetOpenNaviButtonObject()
        {
            return _buttonOpenNavi;
        }

        /// <summary>
        /// Opens the mode on navigateIn's objects, with the cursor on slot (or on the first
        /// object).
        /// </summary>
        public void OpenNavigateMode(BDUINavigateManager_In navigateIn)
        {
            _navigateIn = navigateIn;
            _naviObjects = new List<GameObject>(navigateIn.NaviObjects);
            _openFlg = true;

            SwitchAccessUI(false);
            BDUIManager.Ins.GetUIObject(EUIOBJ.BLACKOUT).SetActive(true);

            SetNavigation();
            GetButton(_buttonOpenNavi).RemoveAllAndAddListener(CloseNavigateMode);
            _buttonCloseNavi.SetActive(true);
            GetButton(_buttonCloseNavi).RemoveAllAndAddListener(CloseNavigateMode);
            CreateCloseNavigateShortCut();

            int slot = navigateIn.slot >= 0 && navigateIn.slot < _naviObjects.Count ? navigateIn.slot : 0;
            if (_naviObjects.Count != 0)
            {
                EventSystem.current.SetSelectedGameObject(_naviObjects[slot]);
            }
        }

        /// <summary>
        /// Closes the mode: the panels get their input back, the previous selection returns and
        /// the caller's end event runs.
        /// </summary>
        private void CloseNavigateMode()
        {
            if (!_openFlg)
            {
                return;
            }
            _openFlg = false;
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL, true);
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            _buttonCloseNavi.SetActive(false);
            BDUIManager.Ins.GetUIObject(EUIOBJ.BLACKOUT).SetActive(false);
            SwitchAccessUI(true);
            _naviObjects.Select(GetButton).Where(b => b != null).SetCleanNavigation();

            EventSystem.current.SetSelectedGameObject(_navigateIn.EventSystemTarget);
            _navigateIn.EndEvent?.Invoke();
        }

        /// <summary>
        /// Takes the object at index out of the walk (a tutorial step that is done with it).
        /// </summary>
        public void RemoveNaviGate(int index)
        {
            if (index < 0 || index >= _naviObjects.Count)
            {
                return;
            }
            var removed = _naviObjects[index];
            _naviObjects.RemoveAt(index);
            var button = GetButton(removed);
            if (button != null)
            {
                new[] { button }.SetCleanNavigation();
            }
            SetNavigation();
        }

        /// <summary>
        /// Tutorial: while true the cursor stays where it is; false lets it walk again.
        /// </summary>
        public void TutorialStopNaviGate(bool flg)
        {
            if (flg)
            {
                _naviObjects.Select(GetButton).Where(b => b != null).SetCleanNavigation();
            }
            else
            {
                SetNavigation();
            }
        }

        /// <summary>
        /// The prompt for choosing among the objects.
        /// </summary>
        public void CreateSelectNavigateShortCut()
        {
            var target = EventSystem.current.currentSelectedGameObject ?? (_naviObjects.Count != 0 ? _naviObjects[0] : _buttonOpenNavi);
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(target, ESHORTCUTLAYOUT.BOTTOM_R,
                SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_SELECTITEM.ToString()));
        }

        /// <summary>
        /// Only the close prompt (tutorial steps that allow nothing else).
        /// </summary>
        public void CreateCloseOnlyNavigateShortCut()
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonCloseNavi, ESHORTCUTLAYOUT.BOTTOM_R,
                SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CLOSE.ToString()),
                onTouch: CloseNavigateMode);
        }

        /// <summary>
        /// The close prompts of the mode, on the close button and on the open button.
        /// </summary>
        public void CreateCloseNavigateShortCut()
        {
            CreateCloseOnlyNavigateShortCut();
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonOpenNavi, ESHORTCUTLAYOUT.TOP_L,
                SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CLOSE.ToString()),
                onTouch: CloseNavigateMode);
        }

        /// <summary>
        /// Left and right walk through the objects in order, clamped at both ends.
        /// </summary>
        private void SetNavigation()
        {
            var buttons = _naviObjects.Select(GetButton).Where(b => b != null).ToList();
            if (buttons.Count != 0)
            {
                buttons.SetHorizontalNavigation(SelectableUtility.SelectionWrapMode.Clamp);
            }
        }

        /// <summary>
        /// The listed BDUI panels take input (flg) or not.
        /// </summary>
        private void SwitchAccessUI(bool flg)
        {
            if (_navigateIn.AccseceUIOBJs == null)
            {
                return;
            }
            foreach (var eUIOBJ in _navigateIn.AccseceUIOBJs)
            {
                var obj = BDUIManager.Ins.GetUIObject(eUIOBJ);
                if (obj != null && obj.GetComponent<CanvasGroup>() != null)
                {
                    obj.GetComponent<CanvasGroup>().interactable = flg;
                    obj.GetComponent<CanvasGroup>().blocksRaycasts = flg;
                }
            }
        }

        private static Button GetButton(GameObject obj)
        {
            if (obj == null)
            {
                return null;
            }
            return obj.GetComponent<Button>() ?? obj.GetComponentInChildren<Button>();
        }
    }
}
