/*
 * Shows a grid of the player's acquired amulets and a description board for the icon in focus.
 * Initialized must run first: it raises the screen depth, keeps the caller's object and the save
 * data, then builds the icons and wires closing. Selecting an icon, by navigation or pointer,
 * calls ShowDescription for that amulet. The cancel button and the back shortcut both lead through
 * TouchScreenClose to ScreenClose, which removes the board, lowers the depth, runs the caller's
 * EndEvent and closes the screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AMURETICON;
using CALBETEC;
using CALBETEC.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AMULET
{
    /// <summary>
    /// The guild's amulet entry: the amulets the player has acquired, one icon each in the amulet
    /// master's character order, and the description board of the icon in focus.
    /// </summary>
    public class AmuletInfoManager : SingletonMonoBehaviour<AmuletInfoManager>
    {
        /// <summary>
        /// Filled by SetText with the localized SYSTEM_AMULET string.
        /// </summary>
        [SerializeField] private GameObject _textTitle;
        /// <summary>
        /// One icon: an AmuletIconManager with a Button and a CustomButton.
        /// </summary>
        [SerializeField] private GameObject _amuletIconPrefab;
        /// <summary>
        /// Parent of every icon AmuletViewInit creates.
        /// </summary>
        [SerializeField] private GameObject _content;
        [SerializeField] private GameObject _button_Cancel;

        /// <summary>
        /// Icons per row, for the grid navigation.
        /// </summary>
        private const int ColumnCount = 15;

        /// <summary>
        /// Set by Initialized; ScreenClose invokes its EndEvent, so Initialized must have run
        /// before the screen closes.
        /// </summary>
        private AmuletInfoManager_In _amuletInfoManager_In;
        private SaveData _saveData;
        /// <summary>
        /// Rebuilt by AmuletViewInit in sorted amulet order; Initialized gives focus to its first
        /// entry.
        /// </summary>
        private List<GameObject> _amuletIcons = new List<GameObject>();

        public void Initialized(AmuletInfoManager_In amuletInfoManager_In)
        {
            // Paired with SwithcDepth(false) in ScreenClose.
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(true);
            _amuletInfoManager_In = amuletInfoManager_In;
            // Must be set before AmuletViewInit, which reads AcquiredAmulets from it.
            _saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();

            SetText();
            AmuletViewInit();

            // This button and the Back shortcut registered in SetShortCut both end in
            // TouchScreenClose.
            GetButton(_button_Cancel).RemoveAllAndAddListener(() => { TouchScreenClose(); });
            SetShortCut();

            SingletonMonoBehaviour<AudioManager>.Ins.SetCancelSE(AUDIO.ESE.SELECT);
            // With no acquired amulets the grid is empty, so focus falls to the cancel button
            // instead.
            if (_amuletIcons.Count > 0)
            {
                GetButton(_amuletIcons[0]).Select();
            }
            else
            {
                GetButton(_button_Cancel).Select();
            }
        }

        private void SetText()
        {
            GetText(_textTitle).text = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET);
        }

        /// <summary>
        /// Acquired amulets only, as the amulet select screen lists them: the enabled (special
        /// dungeon) amulets are left out, normal amulets come before lost ones, each sorted by
        /// character.
        /// </summary>
        private void AmuletViewInit()
        {
            // Old icons are destroyed first so that running Initialized again does not duplicate
            // the grid.
            foreach (var obj in _amuletIcons)
            {
                Destroy(obj);
            }
            _amuletIcons.Clear();

            var acquired = _saveData.AcquiredAmulets;
            // LINQ OrderBy is stable, so character order breaks ties within each group: a normal
            // amulet of character 5, a lost one of character 1 and a normal one of character 2
            // come out as normal 2, normal 5, lost 1.
            var amulets = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets
                .Where(amu => acquired.Contains(amu.ID) && !amu.ENFLG)
                .OrderBy(amu => amu.LOSTFLG ? 1 : 0)
                .ThenBy(amu => (int)amu.eCHARAID)
                .ToList();

            // Zero-based position of the icon in the sorted list.
            int no = 0;
            foreach (var amulet in amulets)
            {
                GameObject obj = Instantiate(_amuletIconPrefab);
                // SetParent keeps the world transform, which can change the local scale, so the
                // scale is reset to 1 right after.
                obj.transform.SetParent(_content.transform);
                obj.transform.localScale = new Vector3(1, 1, 1);

                // The select listener captures this local, so each icon shows its own amulet.
                var target = amulet;
                AmuletIconViewData auiv = new AmuletIconViewData()
                {
                    No = no,
                    eVIEW_MODE = RestManager.EVIEW_MODE.VIEWMODE,
                    AmuletData = amulet,
                    sorting = false,
                    // Acquired amulets are drawn in their opened colours.
                    eLIBREAD = COMDATA.ELIBREAD.READ,
                };
                obj.GetComponent<AmuletIconManager>().Init(auiv);

                // The board follows selection, not clicks, so keyboard or pad navigation refreshes
                // it too; the pointer listener below selects the icon, which runs the same path.
                obj.GetComponent<CustomButton>().RemoveAllAndAddListenerOnSelect(() => ShowDescription(target));
                SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnPointer(obj, (_) => { GetButton(obj).Select(); });
                _amuletIcons.Add(obj);
                no++;
            }

            // Navigation is linked only after all icons exist, in rows of ColumnCount with the
            // Repeat wrap mode.
            _amuletIcons.Select(GetButton).SetGridNavigationSideToSide(ColumnCount, SelectableUtility.SelectionWrapMode.Repeat);
        }

        /// <summary>
        /// The same board as the amulet select screen's: lost skill and EX card amulets are named
        /// after AM_LOST_16, and a magic change amulet names the magic it changes into.
        /// </summary>
        private void ShowDescription(Amulet amuletData)
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, true);

            // The default name is the localized amulet ID; the checks below may replace it and
            // fill desc.
            string name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, amuletData.ID.ToString());
            string desc = "";

            // A lost amulet whose first value adds a real skill for a real character takes the
            // AM_LOST_16 name, and desc becomes the skill's enhanced magic name with a plus sign.
            if (amuletData.LOSTFLG && amuletData.AMULETVALUES.Count > 0 && amuletData.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.SKILL_ADD && amuletData.AMULETVALUES[0].ADD_SKILL != ABILITY.EABILITID.AB_NONE && amuletData.eCHARAID != CHAR.ECHARAID.CH_None)
            {
                name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, EAMULETID.AM_LOST_16.ToString());
                var ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == amuletData.AMULETVALUES[0].ADD_SKILL);
                desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, ability.ENHANCE_MAGICID.ToString()) + "+";
            }
            // Lost EX card amulets also take the AM_LOST_16 name; desc formats SYSTEM_EXCARD with
            // the first entry of eX_MAGIC_LIST, which must therefore be non-empty.
            if (amuletData.LOSTFLG && amuletData.AMULETVALUES.Count > 0 && amuletData.AMULETVALUES[0].EXCard)
            {
                name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, EAMULETID.AM_LOST_16.ToString());
                var strData = new StringConv();
                strData.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
                strData.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].eX_MAGIC_LIST[0].ToString());
                desc = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(strData);
            }
            // Checked last and not limited to lost amulets, so for a magic change amulet this
            // overwrites any desc set above.
            if (amuletData.AMULETVALUES.Count > 0 && amuletData.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.MAGIC_CHANGE)
            {
                desc = "-" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, amuletData.AMULETVALUES[0].MagicChange.ChangeMagic.ToString()) + "-";
            }

            string effect = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(amuletData);
            string episode = SingletonMonoBehaviour<UtilityManager>.Ins.MakeVolumeAndEpisode(amuletData.SOURCE_VOLUME, amuletData.SOURCE_OTHER_FLG, amuletData.SOURCE_EPISODE, amuletData.SOURCE_EPISODE_STRING);
            // The regex part of the effect is the sub text, with "*" as line breaks.
            string effectSub = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegex(effect).Replace("*", Environment.NewLine);
            // Overwritten only after the sub text is extracted, since both reads need the full
            // effect string.
            effect = SingletonMonoBehaviour<UtilityManager>.Ins.GetStringRegexMain(effect);

            var cdv = new DBOARD.DescriptionBoardViewData
            {
                Type = COMDATA.EBOARD.AMULET,
                Name = name,
                Desc = desc,
                Effect = effect,
                Effect_sub = SingletonMonoBehaviour<UtilityManager>.Ins.MakeDescriptionSubAmulet(effectSub, amuletData.ID),
                EffectColor = SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffectColor(amuletData),
                Episode = episode,
                Amulet = amuletData,
                lost = amuletData.LOSTFLG,
            };

            // Placed at the bottom-right offset the system variables keep for amulet selection.
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDescriptionBoard(cdv, gameObject, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.Utility.BOARD_BOTTOMRIGHT_SELECT_AMULET);
        }

        /// <summary>
        /// Clears existing shortcuts, adds a single Back entry at the bottom right bound to
        /// TouchScreenClose, and marks the screen as AMULETINFO.
        /// </summary>
        public void SetShortCut()
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetConsole(_button_Cancel, ESHORTCUTLAYOUT.BOTTOM_R, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_SHORTCUT_BACK.ToString()), false, false, "", false, false, false, 1f, () => { TouchScreenClose(); });
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.SetScreen(COMDATA.ESCREEN.AMULETINFO);
        }

        private void TouchScreenClose()
        {
            SingletonMonoBehaviour<ShortCutUIManager>.Ins.ClearShortCut();
            ScreenClose();
        }

        /// <summary>
        /// Undoes SwithcDepth(true) from Initialized. The board goes with the screen, and the
        /// caller's EndEvent runs before GameManager closes it.
        /// </summary>
        private void ScreenClose()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);
            SingletonMonoBehaviour<UtilityManager>.Ins.DelDescriptionBoard();
            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
            _amuletInfoManager_In.EndEvent.Invoke();
            SingletonMonoBehaviour<GameManager>.Ins.CloseAmuletInfoScreen();
        }

        private Button GetButton(GameObject obj)
        {
            // Returns null when obj is null.
            return obj?.GetComponent<Button>();
        }

        private TextMeshProUGUI GetText(GameObject obj)
        {
            return obj?.GetComponent<TextMeshProUGUI>();
        }
    }
}
