using CALBETEC.UI;
using COMDATA;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CAM
{
    /// <summary>
    /// The camera pan button and the pan mode it opens: while panning, the close button (and its
    /// prompt) ends the mode, the previous selection returns and the caller's end event runs.
    /// </summary>
    public class BDUICameraControlManager : SingletonMonoBehaviour<BDUICameraControlManager>
    {
        [SerializeField] private GameObject _buttonPan;
        [SerializeField] private GameObject _buttonClose;

        private BDUICameraControlManager_In _cameraControlIn;
        private bool _controlFlg;

        public GameObject GetPanButtonObject()
        {
            return _buttonPan;
        }

        /// <summary>
        /// Opens the pan mode: the pan button hides and the close button takes the cursor.
        /// </summary>
        public void StartCameraControl(BDUICameraControlManager_In cameraControlIn)
        {
            _cameraControlIn = cameraControlIn;
            _controlFlg = true;
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK, true);

            _buttonPan.SetActive(false);
            _buttonClose.SetActive(true);
            _buttonClose.GetComponent<Button>().RemoveAllAndAddListener(ClosePanEvent);

            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_buttonClose, ESHORTCUTLAYOUT.BOTTOM_R,
                SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_CLOSE.ToString()),
                onTouch: ClosePanEvent);
            EventSystem.current.SetSelectedGameObject(_buttonClose);
        }

        /// <summary>
        /// Ends the pan mode (once; later calls do nothing until the next start).
        /// </summary>
        public void ClosePanEvent()
        {
            if (!_controlFlg)
            {
                return;
            }
            _controlFlg = false;
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL, true);
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();

            _buttonClose.SetActive(false);
            _buttonPan.SetActive(true);

            EventSystem.current.SetSelectedGameObject(_cameraControlIn.EventSystemTarget);
            _cameraControlIn.EndEvent?.Invoke();
        }
    }
}
