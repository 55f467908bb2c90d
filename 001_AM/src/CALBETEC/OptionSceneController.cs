/*
 * Controls the option screen as a scene singleton. Initialize reads the scene arguments, or
 * defaults when there are none, and sets up the option list with the casual flags. It mirrors the
 * list's interactable stream into the canvas group and shows, hides or wires the return-to-title,
 * retire and debug buttons. Which ones depend on whether the screen was opened from the title and
 * whether the save data marks a dungeon in progress. SetShortCut registers matching shortcuts
 * under the same conditions. Closing saves system data, runs the caller's EndEvent, then either
 * returns to the title, when the language screen has set ResetTitle, or closes the option screen.
 */
using System;

using AUDIO;
using COMDATA;
using DUNGEON;
using CALBETEC.Option;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CALBETEC
{
    public class OptionSceneController : SingletonMonoBehaviour<OptionSceneController>
    {
        [SerializeField] private OptionListController _optionList;
        [SerializeField] private CALBETEC.UI.ButtonIndicatorController _closeButton;
        public Image ProgressImage;

        [SerializeField] CanvasGroup _canvasGroup;
        [SerializeField] private CALBETEC.UI.ButtonIndicatorController _buttonReturnTitle;
        [SerializeField] private CALBETEC.UI.ButtonIndicatorController _buttonRetire_ind;

        GameObject _returnShortCut;
        [SerializeField] GameObject _buttonReturn;
        [SerializeField] GameObject _buttonClose;
        [SerializeField] GameObject _buttonDefault;
        [SerializeField] GameObject _buttonRetire;

        [SerializeField] GameObject _debugCanvas;
        [SerializeField] GameObject _debugEnableButton;
        [SerializeField] GameObject _switchdebugButton;
        public Common.SceneNames sceneName { get; }
        /// <summary>
        /// Launch settings given to Initialize; CloseButtn and SetShortCut read TITLEOP and
        /// EndEvent from it, so Initialize must run before either.
        /// </summary>
        private OptionSceneController_In _optionManager_In;

        [SerializeField] GameObject _Option;
        /// <summary>
        /// Scene arguments; context is created up front so Initialize can set isFromTitle without a
        /// null check.
        /// </summary>
        public class Args : Common.SceneManager.ISceneArgs
        {
            public System.Action onClose;
            public CALBETEC.Option.OptionListController.Context context = new CALBETEC.Option.OptionListController.Context();
        }
        protected T GetArgs<T>() where T : class, Common.SceneManager.ISceneArgs, new()
        {
            // Falls back to a fresh T when the scene manager holds no arguments for this scene, so
            // callers always get a non-null instance.
            var args = SingletonMonoBehaviour<Common.SceneManager>.Ins.GetArgs<T>(sceneName);
            if (args == null)
            {
                args = new T();
            }
            return args;
        }
        /// 言語変更後、画面を閉じる際にタイトルへ戻すかどうか
        public bool ResetTitle { get; set; }
        /// オプション画面を初期化する。
        public void Initialize(OptionSceneController_In optionManager_In)
        {
            var args = GetArgs<Args>();

            _optionManager_In = optionManager_In;
      
            // Tells the option list whether it was opened from the title before Setup builds it.
            args.context.isFromTitle = optionManager_In.TITLEOP;
            _optionList.Setup(args.context, optionManager_In.Casual, optionManager_In.CasualDisable);
            // Each value the list publishes is copied into the canvas group, so the whole screen
            // follows the list's interactable state.
            _optionList.interactable.Subscribe(x =>
            {
                _canvasGroup.interactable = x;
            });

            // The close button closes as the close shortcut does: back to the title when ResetTitle
            // is set, otherwise the option screen closes.
            _closeButton.SetCallback(CloseButtn);

            if (!_optionManager_In.TITLEOP)
            {
                _buttonReturnTitle.SetCallback(() =>
                {
                    _optionList.ReturnTitleDialog();
                });
                // The retire button is wired only when save data exists and DungeonFlg is set;
                // otherwise it is hidden.
                var value = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
                if (value != null && value.DungeonFlg)  // ダンジョン引退
                {
                    _buttonRetire_ind.SetCallback(() =>
                    {
                        onRetire();
                    });
                }
                else
                {
                    _buttonRetire.gameObject.SetActive(false);
                }
            }
            else
            {
                // From the title, both return-to-title and retire are hidden, and SetShortCut
                // skips their shortcuts under the same TITLEOP test.
                _buttonReturn.gameObject.SetActive(false);
                _buttonRetire.gameObject.SetActive(false);
            }

            SetShortCut();

            // デバッグモード有効化ボタン
            if (SingletonMonoBehaviour<GameManager>.Ins.SwitchBeta || SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.DBGPrm.SwitchDbgCommanFlg)
            {
                AddEventListenerOnButton(_debugEnableButton, _ =>
                {
                    OnDebugEnabled();
                });
                _debugEnableButton.GetComponent<CALBETEC.UI.ButtonIndicatorController>().SetCallback(() =>
                {
                    OnDebugEnabled();
                });
            }
        }
        private void CloseButtn()
        {
            // Does nothing while the current option element reports busy.
            if (_optionList.currentElement.isBusy) return;
            SingletonMonoBehaviour<SystemSaveDataManager>.Ins.SaveSystemData();             // 変更をシステムセーブに書き出す
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.OK);
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();           // オプションで使用したショートカットを復元するために削除
            // EndEvent runs after shortcuts are cleared and before the screen closes.
            if (_optionManager_In.EndEvent != null) _optionManager_In.EndEvent.Invoke();    // 画面終了後に使用するAction

            // The language screen's title-option path sets ResetTitle; true returns to the title
            // through OptionListController and false closes through GameManager, and both first
            // call DungeonShourtCutControl(1).
            if (ResetTitle)
            {
                SingletonMonoBehaviour<UtilityManager>.Ins.DungeonShourtCutControl(1);
                SingletonMonoBehaviour<CALBETEC.Option.OptionListController>.Ins.ReturnTitle();
            }
            else
            {
                SingletonMonoBehaviour<UtilityManager>.Ins.DungeonShourtCutControl(1);
                SingletonMonoBehaviour<GameManager>.Ins.CloseOptionScreen();
            }
        }
        private void onRetire()
        {
            // 編集中（ドロップダウンを開いている等）は画面遷移させない
            if (SingletonMonoBehaviour<OptionListController>.Ins.IsBusy()) return;
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(ESE.OK, false);
            UnityEvent noEvent = new UnityEvent();
            UnityEvent decideEvent = new UnityEvent();
            UnityEvent backEvent = new UnityEvent();
            // Both listeners go on noEvent, which fills the dialog's second argument: it closes
            // the option screen and then opens the guild screen; decideEvent is passed with no
            // listeners.
            noEvent.AddListener(() => ScreenClose());
            noEvent.AddListener(() => SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.OpenGuildScreen());
            SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_RETIRE_MESSAGE.ToString()), noEvent, false, decideEvent, null, false);
        }
        private void ScreenClose()
        {
            SingletonMonoBehaviour<GameManager>.Ins.CloseOptionScreen();
        }
        private Button GetButton(GameObject obj)
        {
            return obj.GetComponent<Button>();
        }
        /// <summary>
        /// The language screen calls this with CHECK and BGM to restore the option shortcuts after
        /// a language change.
        /// </summary>
        public void SetShortCut(EUITYPE eUITYPE = EUITYPE.CHECK, ESLIDER eSLIDER = ESLIDER.BGM)
        {
            // Starts from an empty set; close and restore-defaults are always registered, and
            // return-to-title only when not opened from the title.
            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.ClearShortCut();


            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                        _buttonClose,
                        CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R,
                        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                            ESTRINGTABLE.INPUT,
                            ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_OPTIONFINISH.ToString()),
                        false, false, "", false, false, false, 1f,
                        () => { CloseButtn(); },
                        false, false, false
                        );

            SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                        _buttonDefault,
                        CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R,
                        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                            ESTRINGTABLE.INPUT,
                            ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_OPTION_DEFAULT_E.ToString()),
                        false, false, "", false, false, false, 1f,
                        () => { SingletonMonoBehaviour<OptionListController>.Ins.OnRestoreDefaultButton(); },
                        false, false, false
                        );
            if (!_optionManager_In.TITLEOP)
                SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                        _buttonReturn,
                        CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_L,
                        SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                            ESTRINGTABLE.INPUT,
                            ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_TITLE.ToString()),
                        false, false, "", false, false, false, 1f,
                        () => { SingletonMonoBehaviour<OptionListController>.Ins.ReturnTitleDialog(); },
                        false, false, false
                        );

            var value = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
            // Same condition as the retire button in Initialize, so this shortcut exists only when
            // that button is wired.
            if (value != null && value.DungeonFlg && !_optionManager_In.TITLEOP)  // ダンジョン引退
            {
                SingletonMonoBehaviour<CALBETEC.UI.ShortCutUIManager>.Ins.SetConsole(
                            _buttonRetire,
                            CALBETEC.UI.ESHORTCUTLAYOUT.BOTTOM_R,
                            SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                                ESTRINGTABLE.INPUT,
                                ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_RETIRE.ToString()),
                            false, false, "", false, false, false, 1f,
                            () => { onRetire(); },
                            false, false, false
                            );
            }
        }
        public void ChangeText()
        {
            // Forwards to the option list singleton; the language screen calls it after changing
            // language.
            SingletonMonoBehaviour<CALBETEC.Option.OptionListController>.Ins.ChangeText();
        }
        // 汎用処理
        private void AddEventListenerOnButton(GameObject game, Action<PointerEventData> action)
        {
            // Removes any existing EventTrigger first so a second call replaces the click handler
            // instead of adding to it.
            if (game.GetComponent<EventTrigger>() != null)
            {
                Destroy(game.GetComponent<EventTrigger>());
            }
            game.AddComponent<EventTrigger>().AddPointerClickListener(action);
        }

        /// デバッグ画面を表示する
        public void OnDebugEnabled()
        {
            Debug.Log("==> Call OnDebugEnabled");
            // Switches the option list into debug mode, hides the normal option panel and shows
            // the debug canvas.
            _optionList.DebugMode();
            _Option.SetActive(false);
            _debugCanvas.SetActive(true);
        }
        void ResetNavigation(Button button)
        {
            // Mode.None removes all keyboard and pad navigation from the button.
            var nav = new UnityEngine.UI.Navigation();
            nav.mode = UnityEngine.UI.Navigation.Mode.None;
            button.navigation = nav;
        }
        /// デバッグの切り替えボタン
        public void OnSwitchDebugEnabled()
        {
            // Only writes a log line.
            Debug.Log("==> Call OnDebugEnabled");
        }

        /// 言語切替画面に移行した際に、裏に移る画面のインタラクトをOFFにする。
        public void ScreenControlAwayScreen()
        {
            // Looks up the CanvasGroup on this GameObject at each call rather than using the
            // serialized _canvasGroup field.
            gameObject.GetComponent<CanvasGroup>().interactable = false;
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        /// 言語切替画面の戻る操作。
        /// 裏に移っていた画面のインタラクトをONにして、言語切替ボタンを選択する
        public void ScreenControlReturnScreen()
        {
            // Input is re-enabled before the language button is selected, so the selection lands
            // on an interactable screen.
            gameObject.GetComponent<CanvasGroup>().interactable = true;
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;
            SingletonMonoBehaviour<OptionListController>.Ins.SelectLangageButton();
        }

    }

    public class OptionSceneController_In
    {
        public EOPTAB eOPTAB;
        /// <summary>
        /// True when opened from the title; it hides return-to-title and retire and skips their
        /// shortcuts.
        /// </summary>
        public bool TITLEOP;
        /// <summary>
        /// Casual and CasualDisable are handed to OptionListController.Setup unchanged.
        /// </summary>
        public bool Casual;
        public bool CasualDisable;
        /// <summary>
        /// Starts non-null; CloseButtn invokes it once per close.
        /// </summary>
        public UnityEvent EndEvent = new UnityEvent();
    }
}
