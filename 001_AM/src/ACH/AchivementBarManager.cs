/*
 * Builds one row of the achievements list from an AchivementBarManager_In and the saved
 * acquired-achievement records. Init must run first: it stores the input, which
 * ShowDescriptionBoard reads later, and finds the saved rank level to pick which RankValue entry
 * sets the title, the progress bar and the count. A row whose saved level equals the number of
 * ranks is drawn as complete and also registers its Steam achievement key if one is set and not
 * yet registered. CreStar rebuilds the rank stars under the grid panel. ShowDescriptionBoard
 * repeats the rank lookup and opens a reward board for a magic, a fixed character or an amulet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Linq;
using COMDATA;
using AMULET;
using QUEST;
using Cysharp.Threading.Tasks;
using DBOARD;
using DG.Tweening;
using static AMULET.AmuletMaster;
using ACH;

namespace ACH
{
    /// <summary>
    /// アチーブバーの管理
    /// </summary>
    public class AchivementBarManager : MonoBehaviour
    {
        [SerializeField] private Slider _slider;    //	実績バー、スライダー
        [SerializeField] private GameObject _textName;   //	実績名
        [SerializeField] private GameObject _textRate;   //	実績の達成率
        [SerializeField] private GameObject _imageToropy;//	実績画像
        [SerializeField] private GameObject _textCount;  //	実績カウント
        [SerializeField] private GameObject _panelGridLayout;//	実績グリッドレイアウトaパネル
        [SerializeField] private GameObject _textComplete;//達成表示
        [SerializeField] private GameObject _objMaian;
        [SerializeField] private GameObject _textMaian;
        [SerializeField] private GameObject _textReward;
        /// <summary>
        /// Set by Init and read by ShowDescriptionBoard, so ShowDescriptionBoard needs Init to have
        /// run on this bar first.
        /// </summary>
        private AchivementBarManager_In _achivementBarManager_In;
        /// <summary>
        /// Stars made by the last CreStar call, kept so the next call can destroy them before
        /// making new ones.
        /// </summary>
        private List<GameObject> _starObjs = new List<GameObject>();
        /// <summary>
        /// Becomes true when Init finds the top rank reached. Nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool _succses;

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="viewData"></param>
        /// <returns></returns>
        public bool Init(AchivementBarManager_In viewData)
        {
            // Hidden by default so a reused bar only shows the main-quest label when MAINQUEST is
            // set.
            _objMaian.SetActive(false);
            _achivementBarManager_In = viewData;
            // The percentage is always taken with CH_None, even when the bar is for one character.
            var ratio = viewData.RecordData.GetAchieveRatio(viewData.achieve, CHAR.ECHARAID.CH_None);
            var achiveMaster = viewData.achieve;
            if (achiveMaster.MAINQUEST)
            {
                _objMaian.SetActive(true);
                _textMaian.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                    ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAIN_QUEST);
            }
            var idxRank = 0;
            var recordRank = 0;
            var maxRank = 0;
            AcquiredAchieveRecod acquiredAchieveRecod = null;
            // With CH_None the first record with this achievement ID is used, whatever its
            // character. With a character set, the ID and the character must both match.
            if (viewData.eCHARAID == CHAR.ECHARAID.CH_None)
            {
                acquiredAchieveRecod = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAchieveRecods.Find(ac => ac.eACHIEVE == viewData.achieve.ID);
            }
            else
            {
                acquiredAchieveRecod = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAchieveRecods.Find(ac => ac.eACHIEVE == viewData.achieve.ID && ac.ECHARAID == viewData.eCHARAID);
            }
            // maxRank is the number of ranks. A saved level equal to this count means every rank
            // is done.
            maxRank = viewData.achieve.RankValue.Count;
            // With no saved record, idxRank and recordRank stay 0, so rank 0 is shown. RankValue
            // must hold at least one entry, or the indexing below fails.
            if (acquiredAchieveRecod != null)
            {
                recordRank = acquiredAchieveRecod.ACHIVE_LEVEL;
                idxRank = achiveMaster.RankValue.Count - 1;
                // Clamped so a finished achievement still points at a real entry. With 3 ranks:
                // level 1 gives index 1 (the next threshold to reach), and level 3 gives index
                // min(3, 2) = 2, the last rank.
                idxRank = Mathf.Min(recordRank, idxRank);
            }
            var rankData = viewData.achieve.RankValue[idxRank];
            _imageToropy.GetComponent<Image>().sprite = viewData.achieve.ICON;
            // The icon starts in the disabled colour. It is switched to the enabled colour only in
            // the completed branch below.
            _imageToropy.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorDisable;
            // A zero size means the prefab's own size is kept.
            if (viewData.achieve.ICON_SIZE != Vector2.zero)
            {
                _imageToropy.GetComponent<RectTransform>().sizeDelta = viewData.achieve.ICON_SIZE;
            }
            if (viewData.achieve.ICON_ADJUST_Y != 0)
            {
                var pos = _imageToropy.GetComponent<RectTransform>().localPosition;
                // The Y offset is added to the current local position. The new Vector3 gets no z
                // value, so z becomes 0.
                _imageToropy.GetComponent<RectTransform>().localPosition = new Vector3(pos.x, pos.y + viewData.achieve.ICON_ADJUST_Y);
            }
            var sconv = new StringConv();
            // The title format is a localized string looked up by the name of the achievement ID.
            sconv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, achiveMaster.ID.ToString());
            // For these two achievements, a different "_Q" string key replaces the title until
            // every rank is done.
            if (achiveMaster.ID == EACHIEVE.AC_QUEST_SUCSESS_LAV_ZERO && recordRank != maxRank)
            {
                sconv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, EACHIEVE.AC_QUEST_SUCSESS_Q.ToString());
            }
            if (achiveMaster.ID == EACHIEVE.AC_CUT_SCENE_HARU && recordRank != maxRank)
            {
                sconv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, EACHIEVE.AC_CUT_SCENE_HARU_Q.ToString());
            }
            if (viewData.eCHARAID != CHAR.ECHARAID.CH_None)
            {
                // CHARA_NAME is filled only for a per-character bar. Otherwise it is left unset
                // for the formatter.
                sconv.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, viewData.eCHARAID.ToString());
            }
            // Difficulty and VALUE both come from the selected rank, so the title shows that
            // rank's threshold.
            sconv.DIFFICULTY = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDifficultyString(achiveMaster.RankValue[idxRank].eDEFFID);
            sconv.VALUE = achiveMaster.RankValue[idxRank].Value.ToString();
            var namestr = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sconv);
            GetTextMeshProUGUI(_textName).text = namestr;
            // The bar runs from the slider's minimum to the selected rank's threshold. For
            // example, threshold 10 and current value 4 give "4/10" in the count text.
            _slider.maxValue = rankData.Value;
            _slider.value = viewData.RecordData.GetAchieveValue(achiveMaster, viewData.eCHARAID);
            GetTextMeshProUGUI(_textRate).text = ratio.ToString() + "%";
            GetTextMeshProUGUI(_textCount).text = viewData.RecordData.GetAchieveValue(achiveMaster, viewData.eCHARAID).ToString() + "/" + achiveMaster.RankValue[idxRank].Value.ToString();
            // recordRank equals maxRank only when a saved record's level reaches the rank count.
            // With no record, recordRank is 0, which never equals a count of one or more.
            if (recordRank == maxRank)
            {
                Color baseColor;
                // The return value of TryParseHtmlString is not checked. The parsed colour becomes
                // the bar's background.
                ColorUtility.TryParseHtmlString("#3C3C3C", out baseColor);
                gameObject.GetComponent<Image>().color = baseColor;
                _textComplete.GetComponent<TextMeshProUGUI>().text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                    ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_START_TUTORIAL_FINISH);
                _imageToropy.GetComponent<Image>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
                _textComplete.SetActive(true);
                // An empty key skips Steam. Checking the key first means SetAchievement is called
                // only for a key not yet set, so it fires when a completed row is shown.
                if (achiveMaster.RankValue[idxRank].STEAM_ACHIVE_KEY != "" 
                    && !SingletonMonoBehaviour<SteamAchivement.SteamAchievementManager>.Ins.CheckAchievement(achiveMaster.RankValue[idxRank].STEAM_ACHIVE_KEY))
                {
                    SingletonMonoBehaviour<SteamAchivement.SteamAchievementManager>.Ins.SetAchievement(achiveMaster.RankValue[idxRank].STEAM_ACHIVE_KEY);
                }
                _succses = true;
            }
            else
            {
                // Rows that are not complete get the enabled colour on their count, name and
                // reward texts.
                _textCount.GetComponent<TextMeshProUGUI>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
                _textName.GetComponent<TextMeshProUGUI>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
                _textReward.GetComponent<TextMeshProUGUI>().color = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemColor.SystemColorEnable;
            }

            // The flag is returned and also kept for GetSuccess.
            return _succses;
        }

        /// <summary>
        /// ゲット
        /// </summary>
        public bool GetSuccess()
        {
            // Gives the result of the last Init call on this bar.
            return _succses;
        }

        /// <summary>
        /// テキストを得る
        /// </summary>
        private TextMeshProUGUI GetTextMeshProUGUI(GameObject obj)
        {
            return obj.GetComponent<TextMeshProUGUI>();
        }
        /// <summary>
        /// スターを生成
        /// </summary>
        /// <param name="total">獲得スター数</param>
        /// <param name="max">スター生成数</param>
        public void CreStar(int total, int max = 0)
        {
            // The null check skips stars that Unity has already destroyed, for example together
            // with the parent panel.
            foreach (var obj in _starObjs)
            {
                if (obj != null)
                {
                    Destroy(obj);
                }
            }
            _starObjs.Clear();
            var mesh = SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.AchiveStar;
            // Makes max stars, so the default max of 0 only clears the old ones. With total 2 and
            // max 3, stars 0 and 1 stay enabled and star 2 is disabled.
            for (var i = 0; i < max; ++i)
            {
                var star = GameObject.Instantiate(mesh);
                star.transform.SetParent(_panelGridLayout.transform);
                // The position is zeroed after parenting; the grid layout on the panel sets the
                // final placement.
                star.transform.localPosition = Vector3.zero;
                if (i >= total)
                {
                    star.GetComponent<AchiveStarManager>().SetDisable();
                }
                _starObjs.Add(star);
            }
        }


        /// <summary>
        /// 解説ボード表示
        /// </summary>
        public void ShowDescriptionBoard()
        {
            Debug.Log("=> ShowDescriptionBoard()");
            var descriptionBoardViewData = new DescriptionBoardViewData();
            // The rank lookup below copies Init's, so the board describes the same rank the bar
            // shows.
            var ratio = _achivementBarManager_In.RecordData.GetAchieveRatio(_achivementBarManager_In.achieve, CHAR.ECHARAID.CH_None);
            var achiveMaster = _achivementBarManager_In.achieve;

            var idxRank = 0;
            var recordRank = 0;
            // maxRank is only filled in the amulet branch. The other branches never compare
            // against it.
            var maxRank = 0;
            AcquiredAchieveRecod acquiredAchieveRecod = null;
            if (_achivementBarManager_In.eCHARAID == CHAR.ECHARAID.CH_None)
            {
                acquiredAchieveRecod = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAchieveRecods.Find(ac => ac.eACHIEVE == _achivementBarManager_In.achieve.ID);
            }
            else
            {
                acquiredAchieveRecod = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().AcquiredAchieveRecods.Find(ac => ac.eACHIEVE == _achivementBarManager_In.achieve.ID && ac.ECHARAID == _achivementBarManager_In.eCHARAID);
            }
            if (acquiredAchieveRecod != null)
            {
                recordRank = acquiredAchieveRecod.ACHIVE_LEVEL;
                idxRank = achiveMaster.RankValue.Count - 1;
                idxRank = Mathf.Min(recordRank, idxRank);
            }

            var rankData = _achivementBarManager_In.achieve.RankValue[idxRank];
            string desc;
            var sconv = new StringConv();
            // The amulet is found from the selected rank's reward ID. It can be null, and only the
            // amulet branch returns early on null.
            var amulet = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(am => am.ID == rankData.REWARD_AMURET_ID);
            desc = "";
            // Magic rewards are checked only on rank 0's REWARD_MAGIC_ID, whatever rank is
            // selected.
            if (achiveMaster.RankValue[0].REWARD_MAGIC_ID != MAGIC.EMAGICID.NONE)
            {
                // The chained assignment keeps the reward title in name. The next line then
                // replaces sconv.format with the effect text's format.
                var name = sconv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.SYSTEM_TEXT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ACHIVE_REWARD_TITLE.ToString());
                sconv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_MAGIC.ToString());
                sconv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, achiveMaster.RankValue[0].REWARD_MAGIC_ID.ToString());
                var effect = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sconv);
                descriptionBoardViewData.Type = EBOARD.OTHER;
                descriptionBoardViewData.Name = name;
                descriptionBoardViewData.Desc = desc;
                descriptionBoardViewData.Effect = effect;
                descriptionBoardViewData.EffectColor = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffectColor(amulet);
                descriptionBoardViewData.Episode = "";
                descriptionBoardViewData.Amulet = amulet;
            }
            else if(achiveMaster.ID == EACHIEVE.AC_QUEST_SUCSESS_DENSOLO || achiveMaster.ID == EACHIEVE.AC_QUEST_SUCSESS_DENGATE || achiveMaster.ID == EACHIEVE.AC_QUEST_SUCSESS_DENMULTI)
            {
                var name = sconv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                ESTRINGTABLE.SYSTEM_TEXT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ACHIVE_REWARD_TITLE.ToString());
                sconv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.SYSTEM_TEXT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_CHARA.ToString());

                switch (achiveMaster.ID)
                {
                    case EACHIEVE.AC_QUEST_SUCSESS_DENSOLO:
                        sconv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, CHAR.ECHARAID.CH_Mirajane.ToString());
                        break;
                    case EACHIEVE.AC_QUEST_SUCSESS_DENGATE:
                        sconv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, CHAR.ECHARAID.CH_Laxus.ToString());
                        break;
                    case EACHIEVE.AC_QUEST_SUCSESS_DENMULTI:
                        sconv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, CHAR.ECHARAID.CH_Gildarts.ToString());
                        break;
                }
                var effect = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sconv);
                descriptionBoardViewData.Type = EBOARD.OTHER;
                descriptionBoardViewData.Name = name;
                descriptionBoardViewData.Desc = desc;
                descriptionBoardViewData.Effect = effect;
                descriptionBoardViewData.EffectColor = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffectColor(amulet);
                descriptionBoardViewData.Episode = "";
                descriptionBoardViewData.Amulet = amulet;
            }
            else if (amulet == null)
            {
                Debug.Log(string.Format("=> ShowDescriptionBoard() {0} amulet = null", _achivementBarManager_In.achieve.ID));
                return;
            }
            else
            {
                var name = sconv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(
                ESTRINGTABLE.SYSTEM_TEXT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ACHIVE_REWARD_TITLE.ToString());
                sconv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_AMULET.ToString());
                sconv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, amulet.ID.ToString());
                // maxRank is set here because only this branch needs the completion check below.
                maxRank = _achivementBarManager_In.achieve.RankValue.Count;
                // These two amulets show the locked description in place of their name until every
                // rank of the achievement is done.
                if (amulet.ID == AMULET.EAMULETID.AM_ACHIVE_14 && recordRank != maxRank)
                {
                    sconv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOCKD_DESCRIPTION);
                }
                if (amulet.ID == AMULET.EAMULETID.AM_ACHIVE_HARU && recordRank != maxRank)
                {
                    sconv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOCKD_DESCRIPTION);
                }
                var effect = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sconv);


                descriptionBoardViewData.Type = EBOARD.OTHER;
                descriptionBoardViewData.Name = name;
                descriptionBoardViewData.Desc = desc;
                descriptionBoardViewData.Effect = effect;
                descriptionBoardViewData.EffectColor = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffectColor(amulet);
                descriptionBoardViewData.Episode = "";
                descriptionBoardViewData.Amulet = amulet;
            }

            // The board is attached to the AchieveManager object at the bottom-right position from
            // the system settings. The three reward branches fill the same fields.
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(descriptionBoardViewData,
                                                            SingletonMonoBehaviour<AchieveManager>.Ins.gameObject,
                                                            SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_BOTTOMRIGHT);

        }
    }
}
