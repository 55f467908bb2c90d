/*
 * Shows one tutorial spotlight from a CUT.Tutorial_SpotShow. Awake hides every part. Initialize
 * then sets the mask sprite, position and size and moves the message panel away from edges and
 * large spots. It can pulse the arrow circles and shows a caption for a non-empty message. Finally
 * it turns on the input icons listed in INTERFACEs, filtering mouse icons to keyboard devices. The
 * interface panel and the caption may be moved under this object's parent and drawn last. After
 * that they are no longer children, so they neither move nor get destroyed with the spot.
 */
using System;
using DG.Tweening;
using CALBETEC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class SpotManager : MonoBehaviour
{
    [SerializeField]
    GameObject _interfacePanel;

    [SerializeField]
    GameObject _arrowCircle;
    [SerializeField]
    GameObject _arrowCircle_sub;

    /// <summary>
    /// ボタンプレスボタン
    /// </summary>
    [SerializeField] 
    GameObject _pressIcon;
    [SerializeField]
    GameObject _pressNaviIcon;
    [SerializeField]
    ButtonIndicatorController _pressIconIndicator;

    [SerializeField]
    GameObject _longPressIcon;
    [SerializeField]
    ButtonIndicatorController _longPressIconIndicator;

    [SerializeField]
    GameObject _leftClickIcon;
    
    [SerializeField]
    GameObject _longLeftClickIcon;

    [SerializeField]
    GameObject _rightClickIcon;

    [SerializeField]
    GameObject _caption;

    [SerializeField]
    GameObject _arrow;

    /// <summary>
    /// _arrow and _pressNaviIcon are not touched here, so until Initialize runs their visibility
    /// comes from the prefab.
    /// </summary>
    void Awake()
    {
        _caption.SetActive(false);
        _interfacePanel.SetActive(false);
        
        _arrowCircle.SetActive(false);
        _arrowCircle_sub.SetActive(false);

        _pressIcon.SetActive(false);
        _longPressIcon.SetActive(false);

        _longLeftClickIcon.SetActive(false);
        _leftClickIcon.SetActive(false);
        _rightClickIcon.SetActive(false);
    }
    /// <summary>
    /// This is meant to be called once after Awake. The panel shifts below read and change its
    /// current position, so a second call would stack on the first.
    /// </summary>
    public void Initialize(CUT.Tutorial_SpotShow tutorial_Spot,string spotmsg = "")
    {
        gameObject.GetComponent<Image>().sprite = tutorial_Spot.MaskImage;
        gameObject.transform.localPosition = tutorial_Spot.POS;
        
        //フチに合わせてメッセージ位置調整
        if (gameObject.transform.localPosition.y >= 210)
        {
            // A spot at Y 210 or above mirrors the panel's Y, for example from 120 to -120. This
            // check uses the new position but runs before the size is applied.
            _interfacePanel.transform.localPosition = new Vector3(_interfacePanel.transform.localPosition.x, -_interfacePanel.transform.localPosition.y);
        }
        gameObject.GetComponent<RectTransform>().sizeDelta = tutorial_Spot.SIZE;
        
        //大きさに応じてメッセージ位置調整
        if (gameObject.GetComponent<RectTransform>().sizeDelta.x >= 250)
        {
            // A spot 250 or more wide lifts the panel by 90. A spot at Y 250 and 300 wide with a
            // panel Y of 120 therefore ends at -120 + 90 = -30.
            _interfacePanel.transform.localPosition = new Vector3(_interfacePanel.transform.localPosition.x, _interfacePanel.transform.localPosition.y + 90);
        }
            
        //矢印位置再設定
        if (tutorial_Spot.ARROW_FLG)
        {
            _arrowCircle.SetActive(true);
            _arrowCircle_sub.SetActive(true);
            // With a duration, both circles start at 1.25 times the spot size and shrink to it
            // with an InQuad ease. SIZE (200, 100) starts at (250, 125). With no duration they
            // snap to the size at once.
            if (tutorial_Spot.DURATION != 0)
            {
                _arrowCircle.GetComponent<RectTransform>().sizeDelta = tutorial_Spot.SIZE * 1.25f;
                _arrowCircle_sub.GetComponent<RectTransform>().sizeDelta = tutorial_Spot.SIZE * 1.25f;
                _arrowCircle.GetComponent<RectTransform>().DOSizeDelta(tutorial_Spot.SIZE, tutorial_Spot.DURATION).SetEase(Ease.InQuad);
                _arrowCircle_sub.GetComponent<RectTransform>().DOSizeDelta(tutorial_Spot.SIZE, tutorial_Spot.DURATION).SetEase(Ease.InQuad);
            }
            else
            {
                _arrowCircle.GetComponent<RectTransform>().sizeDelta = tutorial_Spot.SIZE;
                _arrowCircle_sub.GetComponent<RectTransform>().sizeDelta = tutorial_Spot.SIZE;
            }
        }

        //インターフェースアイコンのポジション再設定
        _pressNaviIcon.GetComponent<RectTransform>().localScale =tutorial_Spot.INTERFACE_ICON_SCALE;
        //メッセージ
        if (spotmsg != "")
        {
            // With the default message, the caption and the arrow stay as they are. A LONG_PRESS
            // or LONG_LEFT_CLICK entry below replaces this text.
            _caption.SetActive(true);
            _arrow.SetActive(true);
            _caption.GetComponent<TextMeshProUGUI>().text = spotmsg;
        }
        //インターフェースアイコン処理
        if (tutorial_Spot.INTERFACEs != null && tutorial_Spot.INTERFACEs.Count > 0)
        {
            // The panel is reparented to the spot's parent and drawn last, so it renders above the
            // spot and its siblings. It keeps its local position values under the new parent.
            _interfacePanel.SetActive(true);
            _interfacePanel.transform.SetParent(gameObject.transform.parent.transform);
            _interfacePanel.transform.SetAsLastSibling();

            foreach (var item in tutorial_Spot.INTERFACEs)
            {
                switch (item)
                {
                    case CUT.EINTERFACE.PRESS:
                        _pressIcon.SetActive(true);
                        Debug.Log("Tutorial_SpotShow_01");
                        // The action is set only when one is given, so the indicator otherwise
                        // keeps its prefab action.
                        if (tutorial_Spot.BUTTON_ACTION != null)
                        {
                            Debug.Log("Tutorial_SpotShow_02");
                            _pressIconIndicator.SetAction(tutorial_Spot.BUTTON_ACTION);
                            Debug.Log("Tutorial_SpotShow_03");
                        }

                        if (tutorial_Spot.UTTON_ACTION_OVERRIDE != Controller.ControllerObjectBase.ActionKeyName.None)
                        {
                            Debug.Log("Tutorial_SpotShow_04");
                            Debug.Log(tutorial_Spot.UTTON_ACTION_OVERRIDE.ToString());
                            _pressIconIndicator.SetOverRideKey(tutorial_Spot.UTTON_ACTION_OVERRIDE);
                            if (tutorial_Spot.UTTON_ACTION_OVERRIDE ==
                                Controller.ControllerObjectBase.ActionKeyName.TabL1R1)
                            {
                                // The indicator's own object is enlarged for the TabL1R1 override
                                // on every device.
                                _pressIconIndicator.gameObject.GetComponent<RectTransform>().localScale =
                                    new Vector3(2f, 2f);
                            }
                            Debug.Log("Tutorial_SpotShow_05");
                        }

                        Debug.Log("Tutorial_SpotShow_06");
                        if (!SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains("Keyboard", StringComparison.OrdinalIgnoreCase))
                        {
                            Debug.Log("Tutorial_SpotShow_07");
                            // On non-keyboard devices, TabL1R1 also doubles the navi icon,
                            // overwriting INTERFACE_ICON_SCALE.
                            if (tutorial_Spot.UTTON_ACTION_OVERRIDE == Controller.ControllerObjectBase.ActionKeyName.TabL1R1)
                            {
                                _pressNaviIcon.transform.localScale = new Vector3(2f, 2f);
                            }
                        }
                        break;
                    case CUT.EINTERFACE.LONG_PRESS:
                        _caption.SetActive(true);
                        // Long press always shows the localized hold text in the caption,
                        // replacing any spotmsg, and moves the caption out beside the panel.
                        _caption.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HOLD.ToString());
                        _caption.transform.SetParent(gameObject.transform.parent.transform);
                        _caption.transform.SetAsLastSibling();
                        _longPressIcon.SetActive(true);
                        if (tutorial_Spot.BUTTON_ACTION != null)
                        {
                            _longPressIconIndicator.SetAction(tutorial_Spot.BUTTON_ACTION);
                        }

                        if (tutorial_Spot.UTTON_ACTION_OVERRIDE != Controller.ControllerObjectBase.ActionKeyName.None)
                        {
                            _longPressIconIndicator.SetOverRideKey(tutorial_Spot.UTTON_ACTION_OVERRIDE);
                        }

                        break;
                    case CUT.EINTERFACE.LEFT_CLICK:
                        // Mouse icons appear only when the device name contains Keyboard; on other
                        // devices the entry is skipped.
                        if (SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains("Keyboard", StringComparison.OrdinalIgnoreCase))
                        {
                            _leftClickIcon.SetActive(true);
                        }
                        break;
                    case CUT.EINTERFACE.RIGHT_CLICK:
                        if (SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains("Keyboard", StringComparison.OrdinalIgnoreCase))
                        {
                            _rightClickIcon.SetActive(true);
                        }
                        break;
                    case CUT.EINTERFACE.LONG_LEFT_CLICK:
                        if (SingletonMonoBehaviour<GameControllerIconsManager>.Ins.GetDevice().Contains("Keyboard", StringComparison.OrdinalIgnoreCase))
                        {
                            // This mirrors LONG_PRESS, with the hold caption, reparenting and the
                            // long-click icon, but only on keyboard. Repeated entries just repeat
                            // the same settings.
                            _caption.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HOLD.ToString());
                            _caption.SetActive(true);
                            _caption.transform.SetParent(gameObject.transform.parent.transform);
                            _caption.transform.SetAsLastSibling();
                            _longLeftClickIcon.SetActive(true);
                        }
                        break;
                }
            }
        }
    }
}
