using System.Collections.Generic;
using System.Linq;
using CALBETEC;
using CALBETEC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The quest board: one poster per quest taken on in the save data and not yet run, pinned at the
/// quest's board position. A poster opens the quest order screen. GameManager keeps no stack
/// entry for the board, so it removes itself when closed.
/// </summary>
public class QuestBoardManager : SingletonMonoBehaviour<QuestBoardManager>
{
    [SerializeField] private GameObject _textTitle;
    /// <summary>
    /// One poster: a Button whose Image shows the quest paper.
    /// </summary>
    [SerializeField] private GameObject _questPosterPrefab;
    [SerializeField] private GameObject _board;
    [SerializeField] private GameObject _button_Cancel;

    private GameManager _gameManager;
    private SaveData _saveData;
    private List<GameObject> _posters = new List<GameObject>();

    public void Init(GameManager gameManager)
    {
        _gameManager = gameManager;
        _saveData = _gameManager.GetSaveData();

        _textTitle.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_QUEST_TITLE);
        GetButton(_button_Cancel).RemoveAllAndAddListener(() => { TouchScreenClose(); });
        SetShortCut();
    }

    /// <summary>
    /// Builds the posters in the order of the save data's quest list. A quest missing from the
    /// quest master gets no poster.
    /// </summary>
    public void CreateQuestPoster()
    {
        foreach (var obj in _posters)
        {
            Destroy(obj);
        }
        _posters.Clear();

        foreach (var eQUESTID in _saveData.eQUESTIDs)
        {
            var quest = _gameManager.questMaster.Quests.Find(q => q.ID == eQUESTID);
            if (quest == null)
            {
                continue;
            }

            var obj = Instantiate(_questPosterPrefab);
            obj.transform.SetParent(_board.transform);
            obj.transform.localPosition = quest.QUEST_BOARD_POS;
            obj.transform.localScale = new Vector3(1, 1, 1);
            obj.GetComponent<Image>().sprite = quest.QUESTPAPER;

            var id = quest.ID;
            GetButton(obj).RemoveAllAndAddListener(() => { TouchPoster(id); });
            SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(obj, (_) => { GetButton(obj).Select(); });
            _posters.Add(obj);
        }

        _posters.Select(GetButton).SetHorizontalNavigation(SelectableUtility.SelectionWrapMode.Repeat);

        SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
        if (_posters.Count > 0)
        {
            GetButton(_posters[0]).Select();
        }
        else
        {
            GetButton(_button_Cancel).Select();
        }
    }

    private void TouchPoster(QUEST.EQUESTID eQUESTID)
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
        _gameManager.OpenQuestOrderScreen(eQUESTID);
    }

    public void SetShortCut()
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1f, () => { TouchScreenClose(); });
    }

    private void TouchScreenClose()
    {
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);
        ScreenClose();
    }

    /// <summary>
    /// Removes the board and its prompts.
    /// </summary>
    public void ScreenClose()
    {
        SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
        Destroy(gameObject);
    }

    private Button GetButton(GameObject obj)
    {
        return obj?.GetComponent<Button>();
    }
}
