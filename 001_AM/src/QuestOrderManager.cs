using System.Collections.Generic;
using CALBETEC;
using CALBETEC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The quest order: the paper, name and description of one quest from the board. Accepting sends
/// the player to the character select for that quest's type; either way the order removes itself,
/// since GameManager keeps no stack entry for it.
/// </summary>
public class QuestOrderManager : SingletonMonoBehaviour<QuestOrderManager>
{
    [SerializeField] private GameObject _imagePaper;
    [SerializeField] private GameObject _textName;
    [SerializeField] private GameObject _textDesc;
    [SerializeField] private GameObject _button_OK;
    [SerializeField] private GameObject _button_Cancel;

    private QUEST.Quest _quest;

    public void Init(QUEST.EQUESTID eQUESTID)
    {
        // The ID must exist in the quest master.
        _quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(q => q.ID == eQUESTID);

        _imagePaper.GetComponent<Image>().sprite = _quest.QUESTPAPER;
        _textName.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, eQUESTID.ToString());
        _textDesc.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_D(COMDATA.ESTRINGTABLE.INPUT, eQUESTID.ToString());

        GetButton(_button_OK).RemoveAllAndAddListener(() => { TouchOK(); });
        GetButton(_button_Cancel).RemoveAllAndAddListener(() => { TouchCancel(); });
        new List<Button> { GetButton(_button_OK), GetButton(_button_Cancel) }.SetHorizontalNavigation(SelectableUtility.SelectionWrapMode.Repeat);
        SetShortCut();

        SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
        GetButton(_button_OK).Select();
    }

    public void SetShortCut()
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1f, () => { TouchCancel(); });
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_OK, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_DECISION.ToString()), false, false, "", false, false, false, 1f, () => { TouchOK(); });
    }

    /// <summary>
    /// The board goes too, and the character select opens for the quest's type and the guild the
    /// save data belongs to.
    /// </summary>
    private void TouchOK()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();

        CharaSelectManager_in charaSelectManager_In = new CharaSelectManager_in();
        charaSelectManager_In.eGUILDID = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().EGUILDADDR;
        charaSelectManager_In.eQUESTTYPE = _quest.eQUESTTYPE;
        charaSelectManager_In.Spflg = _quest.SPFLG;

        SingletonMonoBehaviour<QuestBoardManager>.Ins.ScreenClose();
        Destroy(gameObject);
        SingletonMonoBehaviour<GameManager>.Ins.OpenCharaSelectScreen(charaSelectManager_In);
    }

    /// <summary>
    /// Back to the board, whose prompts come back.
    /// </summary>
    private void TouchCancel()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        Destroy(gameObject);
        SingletonMonoBehaviour<QuestBoardManager>.Ins.SetShortCut();
    }

    private Button GetButton(GameObject obj)
    {
        return obj?.GetComponent<Button>();
    }
}
