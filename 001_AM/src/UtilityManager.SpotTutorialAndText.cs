/*
 * Builds localized display text, shows timed pop-up message cards, manages tutorial spotlight
 * masks, and tracks tutorial unlock and read state in save data. Text helpers look up string-table
 * entries through GetString; StringFormattingConv fills bracketed placeholders in a StringConv
 * template from its fields. The pop-up path shares poplimit and _systemPopUI: SetSystemMessagePop
 * claims the flag and creates the card, and LimitWait destroys it and releases the flag after the
 * wait. The ShowSpot overloads, HideSpot and GetSpotObj share _spotPanel and _spotObjects, so the
 * panel is created lazily on the first spot and destroyed by HideSpot(0). Lantern conversion
 * counters live in the current dungeon save, and LanatanCostInit resets them before a round of
 * LantanCost calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using COMDATA;
using DIFF;
using CUT;
using TUT;
using AUDIO;
using DUNGEON;
using CALBETEC;

/// <summary>
/// ゲーム内で使用するユーティリティ
/// LOCALIZE系は外部参照しない
/// </summary>
public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// <summary>
    /// 名前ボード
    /// </summary>
    private List<GameObject> _nameBoards = new List<GameObject>();

    /// <summary>
    /// スポットオブジェクト一覧
    /// </summary>
    private List<CutSceneManager.SpotObject> _spotObjects = new List<CutSceneManager.SpotObject>();

    /// <summary>
    /// 文字列結合（○○巻 ○○章）
    /// </summary>
    /// <returns></returns>
    public string MakeVolumeAndEpisode(int SOURCE_VOLUME, bool SOURCE_OTHER_FLG, int SOURCE_EPISODE, string SOURCE_EPISODE_STRING)
    {
        string returnstring = "";

        // A volume of 0 gives a single line, the episode label followed by the "all" label, and
        // both episode arguments are ignored.
        if (SOURCE_VOLUME == 0)
        {
            // ボリュームが0か
            returnstring = $"{SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_EPISODE)} {SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_SOURCE_ALL)}";
        }
        else
        {
            // 通常表記
            returnstring = $"{SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_VOLUME)} {SOURCE_VOLUME.ToString()}{Environment.NewLine}";

            // Non-zero volume gives two lines. For example volume 3, flag false, episode 5 gives
            // "<volume label> 3", a newline, then "<episode label> 5". When the flag is true the
            // episode text comes from SOURCE_EPISODE_STRING instead of the number.
            if (SOURCE_OTHER_FLG == false)
            {
                // 外伝以外
                returnstring += $"{SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_EPISODE)} {SOURCE_EPISODE.ToString()}";
            }
            else
            {
                // 外伝
                returnstring += $"{SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TEXTINDEX_ABILITY_EPISODE)} {SOURCE_EPISODE_STRING}";
            }
        }

        // Every path assigns returnstring, so the result is never empty unless the string table
        // returns empty text.
        return returnstring;
    }

    /// <summary>
    /// 難易度設定から文字列の生成
    /// </summary>
    /// <param name="dEFFID"></param>
    /// <returns></returns>
    public string MakeDifficultyString(EDEFFID dEFFID)
    {
        string returnstring = "";
        StringConv stringConv = new StringConv();

        // The DF_G_* cases reuse the DF_S_* keys, so G and S difficulties display the same label.
        // Only the DF_M_* cases have keys of their own. Any value not listed falls to default and
        // returns an empty string.
        switch (dEFFID)
        {
            case EDEFFID.DF_S_EASY:
                returnstring = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_DF_S_EASY.ToString());
                break;
            case EDEFFID.DF_S_NOMAL:
                returnstring = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_DF_S_NOMAL.ToString());
                break;
            case EDEFFID.DF_S_HARD:
                returnstring = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_DF_S_HARD.ToString());
                break;
            case EDEFFID.DF_G_EASY:
                returnstring = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_DF_S_EASY.ToString());
                break;
            case EDEFFID.DF_G_NOMAL:
                returnstring = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_DF_S_NOMAL.ToString());
                break;
            case EDEFFID.DF_G_HARD:
                returnstring = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_DF_S_HARD.ToString());
                break;
            case EDEFFID.DF_M_EASY:
                returnstring = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_DF_M_EASY.ToString());
                break;
            case EDEFFID.DF_M_NOMAL:
                returnstring = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_DF_M_NOMAL.ToString());
                break;
            case EDEFFID.DF_M_HARD:
                returnstring = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_DIFFICULTY_DF_M_HARD.ToString());
                break;
            default:
                break;
        }

        return returnstring;
    }


    /// <summary>
    /// フォーマット文字列置き換え処理
    /// </summary>
    public string StringFormattingConv(StringConv stringConv, bool outturn = false)
    {
        // Each Contains test reads the original template, while each Replace works on the
        // accumulated result. Tokens are distinct strings; for example "[VALUE_B]" does not
        // contain "[VALUE]", so the early "[VALUE]" pass leaves the longer tokens intact.
        string formatstring = stringConv.format;

        // 置き換え
        if (stringConv.format.Contains("[VALUE]"))
        {
            formatstring = formatstring.Replace("[VALUE]", stringConv.VALUE);
        }

        if (stringConv.format.Contains("[MAGIC_A]"))
        {
            formatstring = formatstring.Replace("[MAGIC_A]", stringConv.MAGIC_A);
        }

        if (stringConv.format.Contains("[MAGIC_B]"))
        {
            formatstring = formatstring.Replace("[MAGIC_B]", stringConv.MAGIC_B);
        }

        // With outturn set, "[TURN]" is left in the output as literal text, and "[TURN_B]" is
        // removed entirely.
        if (outturn == false && stringConv.format.Contains("[TURN]"))
        {
            formatstring = formatstring.Replace("[TURN]", stringConv.TURN);
        }

        if (stringConv.format.Contains("[TURN_B]"))
        {
            if (outturn)
            {
                formatstring = formatstring.Replace("[TURN_B]", "");
            }
            else
            {
                // English and French put a space between the count and the turn word. For TURN_B
                // "3" this gives "(3 <turn word>)"; other languages give "(3<turn word>)".
                string space = "";
                ELANG lang = GameManager.Ins.LANG;
                if (lang == ELANG.ENGLISH || lang == ELANG.FRENCH)
                {
                    space = " ";
                }
                formatstring = formatstring.Replace("[TURN_B]", "(" + stringConv.TURN_B + space + GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_MAGIC_DESC_TURN) + ")");
            }
        }

        if (stringConv.format.Contains("[VALUE_B]"))
        {
            // VALUE_B is wrapped in parentheses, unlike the plain VALUE substitution.
            formatstring = formatstring.Replace("[VALUE_B]", "(" + stringConv.VALUE_B + ")");
        }

        if (stringConv.format.Contains("[BUFFDEBUFF_NAME]"))
        {
            formatstring = formatstring.Replace("[BUFFDEBUFF_NAME]", stringConv.BUFFDEBUFF_NAME);
        }

        if (stringConv.format.Contains("[CRITICAL_DMG]"))
        {
            formatstring = formatstring.Replace("[CRITICAL_DMG]", stringConv.CRITICAL_DMG);
        }

        // VALUE_I is first formatted through the injury-damage template. A new StringConv carries
        // only VALUE, and the call recurses through the singleton with the default outturn. The
        // result is then wrapped in parentheses.
        if (stringConv.format.Contains("[VALUE_I]"))
        {
            StringConv sc = new StringConv();
            sc.format = GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_INJURY_DAMAGE);
            sc.VALUE = stringConv.VALUE_I;
            formatstring = formatstring.Replace("[VALUE_I]", "(" + SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sc) + ")");
        }

        if (stringConv.format.Contains("[CHARA_NAME]"))
        {
            formatstring = formatstring.Replace("[CHARA_NAME]", stringConv.CHARA_NAME);
        }

        if (stringConv.format.Contains("[CARD]"))
        {
            formatstring = formatstring.Replace("[CARD]", stringConv.CARD);
        }

        if (stringConv.format.Contains("[ITEM]"))
        {
            formatstring = formatstring.Replace("[ITEM]", stringConv.ITEM);
        }

        if (stringConv.format.Contains("[SKILL_NAME]"))
        {
            formatstring = formatstring.Replace("[SKILL_NAME]", stringConv.SKILL_NAME);
        }

        if (stringConv.format.Contains("[VALUE_F]"))
        {
            formatstring = formatstring.Replace("[VALUE_F]", stringConv.VALUE_F);
        }

        if (stringConv.format.Contains("[VALUE_F_G]"))
        {
            formatstring = formatstring.Replace("[VALUE_F_G]", stringConv.VALUE_F_G);
        }

        if (stringConv.format.Contains("[DIFFICULTY]"))
        {
            formatstring = formatstring.Replace("[DIFFICULTY]", stringConv.DIFFICULTY);
        }

        if (stringConv.format.Contains("[BATTLE_GIMMICK_VALUE]"))
        {
            formatstring = formatstring.Replace("[BATTLE_GIMMICK_VALUE]", stringConv.BATTLE_GIMMICK_V);
        }

        if (stringConv.format.Contains("[ELEMENT]"))
        {
            formatstring = formatstring.Replace("[ELEMENT]", stringConv.ELEMENT);
        }

        if (stringConv.format.Contains("[VALUE_TYPE]"))
        {
            formatstring = formatstring.Replace("[VALUE_TYPE]", stringConv.VALUE_TYPE);
        }

        if (stringConv.format.Contains("[ITEM_NAME]"))
        {
            formatstring = formatstring.Replace("[ITEM_NAME]", stringConv.ITEM_NAME);
        }

        if (stringConv.format.Contains("[MAGICTYPE]"))
        {
            formatstring = formatstring.Replace("[MAGICTYPE]", stringConv.MAGICTYPE);
        }

        if (stringConv.format.Contains("[VALUE_HPHEAL]"))
        {
            formatstring = formatstring.Replace("[VALUE_HPHEAL]", stringConv.VALUE);
        }

        if (stringConv.format.Contains("[VALUE_HPHEAL]"))
        {
            formatstring = formatstring.Replace("[VALUE_HPHEAL]", stringConv.VALUE_F);
        }

        // These tokens take the shared VALUE field, not a field of their own, so the caller must
        // put the number in VALUE.
        if (stringConv.format.Contains("[VALUE_LOSLANTAN]"))
        {
            formatstring = formatstring.Replace("[VALUE_LOSLANTAN]", stringConv.VALUE);
        }

        if (stringConv.format.Contains("[VALUE_LOSTHP]"))
        {
            formatstring = formatstring.Replace("[VALUE_LOSTHP]", stringConv.VALUE);
        }

        if (stringConv.format.Contains("[VALUE_LOSTHP]"))
        {
            formatstring = formatstring.Replace("[VALUE_LOSTHP]", stringConv.VALUE_F);
        }

        if (stringConv.format.Contains("[VALUE_GETLACRIMA]"))
        {
            formatstring = formatstring.Replace("[VALUE_GETLACRIMA]", stringConv.VALUE);
        }

        if (stringConv.format.Contains("[VALUE_LOSTLACRIMA]"))
        {
            formatstring = formatstring.Replace("[VALUE_LOSTLACRIMA]", stringConv.VALUE);
        }

        if (stringConv.format.Contains("[VALUE_GETITEM_LACRIMA]"))
        {
            formatstring = formatstring.Replace("[VALUE_GETITEM_LACRIMA]", stringConv.VALUE);
        }

        if (stringConv.format.Contains("[VALUE_GETITEM_ITEM]"))
        {
            formatstring = formatstring.Replace("[VALUE_GETITEM_ITEM]", stringConv.VALUE);
        }

        // Any bracketed token without a block above stays in the returned text unchanged.
        return formatstring;
    }

    /// <summary>
    /// ランタンスキルを使用できるかどうか
    /// </summary>
    /// <returns></returns>
    public bool CheckLanternAbility()
    {
        // Returns false regardless of dungeon or save state.
        return false;
    }

    /// <summary>
    /// 実体ランタンスキルの初期化
    /// </summary>
    public void LanatanCostInit()
    {
        // Resets the selected cost to 1 and the conversion count to 0, the starting point that
        // LantanCost increments from.
        GameManager.Ins.GetSaveData().currentDungeon.SelectCost = 1;
        GameManager.Ins.GetSaveData().currentDungeon.LanternCnvNum = 0;
    }

    /// <summary>
    /// 実体ランタンスキルコンバート（RETURN/JUMP）
    /// </summary>
    public void LantanCost()
    {
        // The lantern stock is checked first, then the conversion cap. Each failure shows a
        // warning card and returns without changing any counter.
        if (GameManager.Ins.GetSaveData().currentDungeon.CurrentLantan <= 0)
        {
            // もうランタン足りない警告出す
            SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_WARN_LANTAN_COST), ETEXTTYPE.WARNING);
            return;
        }

        // The cap comes from the system parameters. For example, with a cap of 2 and LanternCnvNum
        // already 2, the warning is shown.
        if (_systemVariableMaster.SystemPrm.BonfireLantanConvNum <= GameManager.Ins.GetSaveData().currentDungeon.LanternCnvNum)
        {
            // もう変換できない警告出す
            SetSystemMessagePop(SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_WARN_CNV_COST), ETEXTTYPE.WARNING);
            return;
        }

        // A successful call moves one lantern into the cost. For example, lantern 3, cost 1 and
        // count 0 become lantern 2, cost 2 and count 1.
        GameManager.Ins.GetSaveData().currentDungeon.LanternCnvNum++;

        GameManager.Ins.GetSaveData().currentDungeon.CurrentLantan--;
        GameManager.Ins.GetSaveData().currentDungeon.SelectCost += 1;
    }

    /// <summary>
    /// メッセージカード投影処理（デフォルトテキスト）
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="wait"></param>
    /// <param name="adjustpos"></param>
    public void SetSystemMessagePop(string msg, float wait = 2.0f, Vector3? adjustpos = null)
    {
        Vector3 position;

        // In this overload an explicit adjustpos replaces the configured pop position outright,
        // while the other overload adds its offset. This path uses TextPrefab_Normal and does not
        // consult poplimit.
        if (adjustpos == null)
        {
            position = _systemVariableMaster.Utility.Popposition;
        }
        else
        {
            position = adjustpos.Value;
        }

        TextPrefab_Normal.SetFontMaterial(FontManager.Ins.currentMainFont);
        TextPrefab_Normal.Spawn(position, msg);
    }

    /// <summary>
    /// メッセージカード投影処理
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="eTEXTTYPE"></param>
    public void SetSystemMessagePop(string msg, ETEXTTYPE eTEXTTYPE, float wait = 2.0f, Vector3? adjustpos = null, bool popup = true, float dwait = 0f)
    {
        Color pop = Color.black;
        float size = 0;
        Vector3 position = _systemVariableMaster.Utility.Popposition;

        if (adjustpos == null)
        {
            adjustpos = Vector3.zero;
        }
        Vector3 answer = position + adjustpos.GetValueOrDefault();// 受け取ったポジションを追加

        // While a card is showing, poplimit is false and further calls are dropped, not queued.
        // LimitWait sets it back after the wait.
        if (poplimit)
        {
            // カードポップUIを生成
            _systemPopUI = Instantiate(_systemPopUIPrefab);

            _systemPopUI.transform.localPosition = position;

            _systemPopUI.transform.SetParent(GameManager.Ins.GetSubCanvas().transform);

            poplimit = false;

            // The color comes from the text type. Types other than NOMAL and WARNING keep the
            // black set above.
            GetTextFont(eTEXTTYPE, ref pop, ref size);
            TextPrefab.SetColor(pop);

            TextPrefab.SetFontMaterial(FontManager.Ins.currentMainFont);
            // ダメージポップのサンプルを流用して、テキストをポップさせてみる
            DamageNumbersPro.DamageNumber templatenumber = TextPrefab.Spawn(new Vector3(0, 0), msg);
            // A non-zero dwait sets the card's SelfDestruct timer to 4 seconds and the text
            // fade-out to dwait, and raises the card 30 units.
            if (dwait != 0)
            {
                _systemPopUI.GetComponent<SelfDestruct>().selfdestruct_in = 4f;
                templatenumber.durationFadeOut = dwait;

                _systemPopUI.transform.localPosition = new Vector3(_systemPopUI.transform.localPosition.x, _systemPopUI.transform.localPosition.y + 30);
            }
            // The spawned number is reparented into the card, scaled by 13 and centred at the
            // card's local origin.
            templatenumber.transform.SetParent(_systemPopUI.transform);
            templatenumber.transform.localScale = new Vector3(13, 13);
            templatenumber.transform.localPosition = new Vector3(0, 0);

            //選択音を鳴らす MAGIC_CANCEL
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.MAGIC_CANCEL);

            // 表示が自動で消えるコルーチンを起動
            StartCoroutine(LimitWait(wait));
        }
    }

    /// <summary>
    /// Runs on this component after the given seconds. It destroys the current card, clears the
    /// reference and reopens the pop gate.
    /// </summary>
    private IEnumerator LimitWait(float wait)
    {
        yield return new WaitForSeconds(wait);

        // ポップアップオブジェクトを削除
        Destroy(_systemPopUI);
        _systemPopUI = null;

        // クールタイムを解除
        poplimit = true;
    }

    /// <summary>
    /// テキスト投影時のパラメータ指定
    /// </summary>
    /// <param name="tEXTTYPE"></param>
    /// <param name="color"></param>
    /// <param name="size"></param>
    private void GetTextFont(ETEXTTYPE tEXTTYPE, ref Color color, ref float size)
    {
        // Only NOMAL and WARNING are mapped. Other types leave the caller's color and size
        // untouched.
        switch (tEXTTYPE)
        {
            case ETEXTTYPE.NOMAL:
                color = _systemVariableMaster.SystemColor.SystemColorTextDefult;
                size = _systemVariableMaster.Utility.textSizeNomal;
                break;
            case ETEXTTYPE.WARNING:
                color = _systemVariableMaster.SystemColor.SystemColoerWarning;
                size = _systemVariableMaster.Utility.textSizeWarning;
                break;
        }
    }

    /// <summary>
    /// チュートリアル演出相互作用
    /// </summary>
    /// <param name="b"></param>
    public void ShowSpot(Tutorial_SpotShow tutorial_SpotShow, ref Behavior b)
    {
        // This overload keeps any spots already tracked and adds another. The panel is created
        // under the tutorial canvas only when none exists, and its alpha is reapplied on every
        // call.
        if (_spotPanel == null)
        {
            // スポット作成
            _spotPanel = Instantiate(_spotPanelPrefab);
            _spotPanel.transform.SetParent(GameManager.Ins.GetTutorialCanvas().gameObject.transform);
        }
        _spotPanel.GetComponent<TutorialMaskManager>().SetColor(tutorial_SpotShow.PANEL_ALPHA);

        CutSceneManager.SpotObject spotObject = new CutSceneManager.SpotObject();
        spotObject.SEQ = tutorial_SpotShow.SPOT_SEQ;

        spotObject.SpotOBJ = Instantiate(_spotMaskPrefab);
        spotObject.SpotOBJ.transform.SetParent(_spotPanel.transform);
        // The mask is initialised from b.SPOT_SHOW with no message. A BehaviorUpdateManager
        // holding b is attached so the spot stays tied to that behavior.
        spotObject.SpotOBJ.GetComponent<SpotManager>().Initialize(b.SPOT_SHOW, "");

        spotObject.SpotOBJ.AddComponent<BehaviorUpdateManager>();
        spotObject.SpotOBJ.GetComponent<BehaviorUpdateManager>().b = b;

        // Moving the mask to first sibling puts it before the panel's other children in draw
        // order.
        spotObject.SpotOBJ.transform.SetAsFirstSibling();
        _spotObjects.Add(spotObject);
    }
    public void ShowSpot(Tutorial_SpotShow tutorial_SpotShow, string msg = "",GameObject parent = null)
    {
        // Clears the tracking list first, so afterwards only this spot can be found by HideSpot or
        // GetSpotObj.
        _spotObjects.Clear();
        if (_spotPanel == null)
        {
            // スポット作成
            _spotPanel = Instantiate(_spotPanelPrefab);
            // The parent argument is used only when the panel is first created. An existing panel
            // is not moved.
            _spotPanel.transform.SetParent(parent != null ? parent.gameObject.transform : GameManager.Ins.GetTutorialCanvas().gameObject.transform);
        }
        _spotPanel.GetComponent<TutorialMaskManager>().SetColor(tutorial_SpotShow.PANEL_ALPHA);

        CutSceneManager.SpotObject spotObject = new CutSceneManager.SpotObject();
        spotObject.SEQ = tutorial_SpotShow.SPOT_SEQ;

        spotObject.SpotOBJ = Instantiate(_spotMaskPrefab);
        spotObject.SpotOBJ.transform.SetParent(_spotPanel.transform);
        spotObject.SpotOBJ.GetComponent<SpotManager>().Initialize(tutorial_SpotShow, msg);

        spotObject.SpotOBJ.transform.SetAsFirstSibling();
        _spotObjects.Add(spotObject);
    }

    public void HideSpot(int seq)
    {
        // A seq of 0 destroys the whole panel, together with its child masks, and forgets every
        // spot.
        if (seq == 0)
        {
            _spotObjects.Clear();

            Destroy(_spotPanel);
            _spotPanel = null;

            return;
        }

        // Any other seq finds the first matching entry and returns silently if there is none. It
        // then destroys that entry's mask and any arrow, and removes every entry with that seq.
        var spotObject = _spotObjects.Find(s => s.SEQ == seq);
        if (spotObject == null) return;

        Destroy(spotObject.SpotOBJ);
        if (spotObject.ArrowOBJ != null)
        {
            Destroy(spotObject.ArrowOBJ);
        }

        _spotObjects.RemoveAll(s => s.SEQ == seq);
    }

    /// <summary>
    /// スポットのレンジ物取得処理
    /// </summary>
    /// <param name="seq"></param>
    /// <returns></returns>
    public GameObject GetSpotObj(int seq)
    {
        // Indexes by list position, not by SEQ. An index outside the list throws
        // ArgumentOutOfRangeException.
        return _spotObjects[seq].SpotOBJ;
    }

    public void OpenTutorial(TUTORIALID tUTORIALID, UnityEngine.Events.UnityEvent endEvent, bool notselect = false)
    {
        // A tutorial ID that has not been added to the save data is replaced by TR_NONE before the
        // tutorial screen opens.
        if (tUTORIALID != TUTORIALID.TR_NONE && GameManager.Ins.GetSaveData().tutorials.Find(t => t.ID == tUTORIALID) == null)
        {
            //  解放条件満たしていないのでNONEに置き換える
            tUTORIALID = TUTORIALID.TR_NONE;
        }

        TutorialManager_in tutorialManager_In = new TutorialManager_in();
        tutorialManager_In.STARTID = tUTORIALID;
        tutorialManager_In.EndEvent = endEvent;
        tutorialManager_In.NOT_SELECT = notselect;

        GameManager.Ins.OpenTutorialScreen(tutorialManager_In);
    }

    public void AddTutorial(List<TUTORIALID> tUTORIALIDs)
    {
        if (tUTORIALIDs != null)
        {
            foreach (TUTORIALID tUTORIALID in tUTORIALIDs)
            {
                // Only IDs not yet in the save are added, marked unread. Repeated IDs in the input
                // are added once, and a null list does nothing.
                if (GameManager.Ins.GetSaveData().tutorials.Where(t => t.ID == tUTORIALID).Count() == 0)
                {
                    SaveData.TutorialState tutorialState = new SaveData.TutorialState();
                    tutorialState.ID = tUTORIALID;
                    tutorialState.Read = false;

                    GameManager.Ins.GetSaveData().tutorials.Add(tutorialState);
                }
            }
        }
    }

    /// <summary>
    /// 現在、チュートリアルダンジョンを冒険中か
    /// </summary>
    public bool IsTutorial()
    {
        // Returns false when no dungeon screen exists, without asking DungeonManager.
        if (GameManager.Ins.GetScreenDungeon() == null)
        {
            return false;
        }
        else
        {
            return DungeonManager.Ins.IsTutorial();
        }
    }

    public bool IsGotTutorial(TUTORIALID tUTORIALID)
    {
        bool result = false;
        // The ID must exist in the tutorial master, or Find returns null and reading CLEARCUTID
        // throws.
        ECUTID cLEARCUTID = GameManager.Ins.tutorialMaster.Tutorials.Find(t => t.ID == tUTORIALID).CLEARCUTID;
        // If the clear cut has been read, or there is none, the result is true only when the
        // tutorial is in the save. If the clear cut is still unread, the result is true either
        // way.
        if (IsCLEARCUT(cLEARCUTID) || cLEARCUTID == ECUTID.NONE)
        {
            // カットは全て読まれている
            if (GameManager.Ins.GetSaveData().tutorials.Where(t => t.ID == tUTORIALID).Count() > 0)
            {
                // チュートリアル解放済み
                result = true;
            }
        }
        else
        {
            // カットが読まれていない
            result = true;
        }
        return result;
    }

    public bool IsReadTutorial(TUTORIALID tUTORIALID)
    {
        bool result = false;
        // Returns the saved Read flag, or false when the tutorial has not been added to the save.
        if (GameManager.Ins.GetSaveData().tutorials.Where(t => t.ID == tUTORIALID).Count() > 0)
        {
            result = GameManager.Ins.GetSaveData().tutorials.Find(t => t.ID == tUTORIALID).Read;
        }
        return result;
    }

    private bool EnableDungeonPointerFlg = true;

    /// <summary>
    /// 自動生成用正規表現
    /// </summary>
    private static Regex re_d = new Regex(@"<D>");
    private static Regex re_t = new Regex(@"<T>");
    private static Regex re_p = new Regex(@"<P>");
    private static Regex re_g = new Regex(@"<G>");

    public List<ESYSTEM_TEXT_LIST_LOCALIZATION_KEY> OnceTipsd = new List<ESYSTEM_TEXT_LIST_LOCALIZATION_KEY>();

    /// <summary>
    /// インジケータ再描画
    /// </summary>
    public void SwitchIndicator()
    {
        // The coroutine runs on this manager, not on the battle object. A battle screen with a
        // BattleManager must exist, or this throws.
        StartCoroutine(GameManager.Ins.GetScreenBattle().GetComponent<BattleManager>().CustomIndicatorOn());
    }

    /// <summary>
    /// メッセージテキストのクールタイム制限
    /// </summary>
    private bool poplimit = true;

}
