/*
 * Partial CutSceneManager members that carry out single cut-scene behaviours: adding a boosted
 * character to the party during a dungeon run, showing name boards and cut-in text, aiming the
 * camera, opening the character-select and dungeon screens, and handling choice and timing
 * buttons. The button handlers check and charge a cost, destroy the spawned buttons, clear
 * BehaviorWait, queue sub-cuts with AddSubCut and then call NextBehavior, so the sequence moves on
 * only after player input. SubScreenInitialize is called with true to lock the cut-scene UI and
 * back up the event system, and with false to restore input, rebuild shortcuts and reselect the
 * backed-up shop object. Party, amulets, currencies and the current floor are all read and written
 * through _saveData.
 */
using DG.Tweening;
using Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using CALBETEC.UI;
using UniRx.Triggers;
using CALBETEC;
using Random = UnityEngine.Random;


public partial class CutSceneManager : MonoBehaviour
{
    /// <summary>
    /// Builds a new party member for the behaviour's BSEQ. The matching OBJLISTs entry's ID is cast
    /// to a character ID and looked up in the character master. Status is initialised before
    /// BoostCharaStatus because the boost reads the base Hp. The amulet pre-effect runs after the
    /// boost, and CharaInit runs only after the character is in charaDatas.
    /// </summary>
    void PlayerAddDungeon(CUT.Behavior behavior)
    {
        var c = new CHAR.CharaData();
        var objList = OBJLISTs.Find(ol => ol.BSEQ == behavior.BSEQ);
        CHAR.ECHARAID eCHARAID = (CHAR.ECHARAID) objList.ID;
        var ch = _charaMaster.Charas.Find(chara =>  chara.ID == eCHARAID );
        
        // A fresh MemoryLacryma is assigned before PlayerDataInit and MakeAbilityMatrix, which
        // fill the ability matrix that BoostCharaStatus later edits.
        c.PlayerData.currentLacryma = new MemoryLacryma();
        c.PlayerData.PlayerDataInit(ch);
        c.PlayerData.MakeAbilityMatrix(ch);
        
        // Records the added character's ID in the quest's temporary list.
        _saveData.tmpQuestData.MUGEN_CHARA_LISTs.Add(ch.ID);

        c.InitPlayerStatus(c.PlayerData, COMDATA.EPOS.DF_CENTER, 0);
        BoostCharaStatus(ref c);
        SingletonMonoBehaviour<AMULET.AmuletEffectManager>.Ins.AmuletEffectPre(_saveData.currentAmulet, ref c, true);
        _saveData.charaDatas.Add(c);
        SingletonMonoBehaviour<UtilityManager>.Ins.CharaInit(_saveData.charaDatas);
        // Creates the battle status UI for the new character, keyed by its SEQ.
        SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.InitBcUICharaStatusCanvas(c.SEQ);
    }

    /// <summary>
    /// Raises HP by floor, replaces matrix slot 13 with a random combo ability (when the character
    /// has a candidate), adds extra magic cards and grants base abilities from slots 8, 12, 14 and
    /// 18. The counts come from Interpolate over the current floor.
    /// </summary>
    private void BoostCharaStatus(ref CHAR.CharaData charaData)
    {
        // HP gain is Floor(Hp * floor * HpBoost). For example, Hp 200, floor 10 and HpBoost 0.05
        // give 100, which is added to both current and max HP so the character stays at full
        // health.
        var currentFloor = _saveData.currentDungeon.CurrentFloor;
        float boost = _systemVariableMaster.mUGENPrm.pTAddStatusBoost.HpBoost;
        var boostValue = (int) Mathf.Floor(charaData.Hp * currentFloor * boost);
        charaData.currentHp += boostValue;
        charaData.Hp += boostValue;

        #region コンボスキル追加
        // Number of extra magic cards for this floor, clamped by Interpolate between BoostCardMin
        // and BoostCardMax.
        var maxComboCard = Interpolate(_saveData.currentDungeon.CurrentFloor, _systemVariableMaster.mUGENPrm.pTAddStatusBoost.BoostCardMin, _systemVariableMaster.mUGENPrm.pTAddStatusBoost.BoostCardMax);
        
        // ベースのアビリティのコンボスキル追加
        var comboAbilities = new List<ABILITY.Ability>();
        foreach (var abi in GameManager.Ins.abilityMaster.ABILITIES)
        {
            // Candidates are COMBO_PLUS abilities that list at least one combo magic.
            if (abi.eVALUTYPE == ABILITY.EABILITYTYPE.COMBO_PLUS && abi.CONBOs != null && abi.CONBOs.Count != 0)
            {
                //フロア数が25以下の場合は取らない周回ブロック
                if (_saveData.currentDungeon.CurrentFloor < 26)
                {
                    switch (abi.ID)
                    {
                        case ABILITY.EABILITID.AB_N_CHAIN_09:     // 延焼
                        case ABILITY.EABILITID.AB_N_CHAIN_10:     // ザッピングバーニング
                        case ABILITY.EABILITID.AB_L_CHAIN_08:     // 浸透する冷気
                        case ABILITY.EABILITID.AB_G_CHAIN_10:     // アイス・インフェノ
                        case ABILITY.EABILITID.AB_E_CHAIN_09:     // フローズン・ターラー 
                        case ABILITY.EABILITID.AB_E_CHAIN_10:     // 電光石火
                        case ABILITY.EABILITID.AB_W_CHAIN_10:     // 大山嵐
                        case ABILITY.EABILITID.AB_MJ_CHAIN_07:    // 白銀の冷気
                        case ABILITY.EABILITID.AB_MJ_CHAIN_08:    // 憂い雪解け
                        case ABILITY.EABILITID.AB_MJ_CHAIN_10:    // 万事解決・機関砲
                        case ABILITY.EABILITID.AB_GJ_CHAIN_10:    // 全焼パンチ
                        case ABILITY.EABILITID.AB_JV_CHAIN_10:    // スパーク・アクセル
                        case ABILITY.EABILITID.AB_LX_CHAIN_07:       // ヒートアイスレーザー
                        case ABILITY.EABILITID.AB_LX_CHAIN_10:    // ゲイルストーム
                        case ABILITY.EABILITID.AB_BX_CHAIN_01:    // 闇を払う愛
                        case ABILITY.EABILITID.AB_BX_CHAIN_02:    // 哀しみ共有
                        case ABILITY.EABILITID.AB_BX_CHAIN_03:    // 歩く凶器
                        case ABILITY.EABILITID.AB_BX_CHAIN_04:    // 泣いた赤鬼
                        case ABILITY.EABILITID.AB_BX_CHAIN_05:    // 身代わり門番
                        continue;     
                    }
                
                }
                // Event skills are never candidates.
                if (abi.EVENT_SKILL)
                {
                    continue;
                }
                // Skips abilities the character already holds somewhere in its matrix.
                if (charaData.PlayerData.currentLacryma.AbilityMatrices.FindIndex(am => am.ID == abi.ID) != -1)
                {
                    continue;
                }
                // The first combo magic decides ownership: the ability is kept only if that magic
                // belongs to this character.
                var magic = GameManager.Ins.magicMaster.MAGICs.Find(mg => mg.ID == abi.CONBOs[0]);
                if (magic.eCHARAID != charaData.PlayerData.eCHARAID)
                {
                    continue;
                }
                comboAbilities.Add(abi);
            }
        }

        // With no candidate, the matrix is left unchanged and no combo cards are added.
        if (comboAbilities.Count != 0)
        {
            // Chooses one candidate using the index returned by CALBETECRandom.Range.
            var rnd = CALBETECRandom.Range(0, comboAbilities.Count);
            var abili = comboAbilities[rnd];
            // The entry in the default matrix slot is removed before the new one is added, so that
            // slot holds exactly one ability.
            charaData.PlayerData.currentLacryma.AbilityMatrices.RemoveAll(ab => ab.MATRIX_ID == COMDATA.CommonData.ABILITY_MATRIX_DEFAULT);
            var abm = new ABILITY.AbilityMatrix();
            abm.MATRIX_ID = COMDATA.CommonData.ABILITY_MATRIX_DEFAULT;
            abm.ID = abili.ID;
            charaData.PlayerData.currentLacryma.AbilityMatrices.Add(abm);
            // The list is sorted by MATRIX_ID first, and entries with MATRIX_ID -1 are dropped
            // after that.
            charaData.PlayerData.currentLacryma.AbilityMatrices.Sort((x, y) => x.MATRIX_ID.CompareTo(y.MATRIX_ID));
            charaData.PlayerData.currentLacryma.AbilityMatrices.RemoveAll(ab => ab.MATRIX_ID == -1);
        
            GameManager.Ins.GetSaveData().SetAbility(charaData.PlayerData.currentLacryma,abili.ID);
        
            // Each magic in the chosen ability's combo list becomes a card with its own UID. Deck
            // bonus status is recomputed after every card.
            foreach (var conbo in abili.CONBOs)
            {
                var magData = new MAGIC.MagicSlotData();
                magData.EMAGICID = conbo;

                magData.UID = charaData.PlayerData.GetMagicUid();


                _saveData.SetMagic(charaData.PlayerData.currentLacryma, magData);
                SingletonMonoBehaviour<UtilityManager>.Ins.SetDeckBonusStatus(charaData);
            }
        }

        // 追加マホ
        for (int i = 0; i < maxComboCard; i++)
        {
            MAGIC.MagicSlotData magData = null;
            QUEST.RewardMagicDiff diff = null;
            var filterList = new List<MAGIC.EMAGICID>();
            magData = SingletonMonoBehaviour<UtilityManager>.Ins.CheckMagicList(charaData, _saveData.currentDungeon.qUESTID, diff, filterList, _saveData.tmpQuestData.Difficulty);

            //ユニークIDを貼る
            magData.UID = charaData.PlayerData.GetMagicUid();

            _saveData.SetMagic(charaData.PlayerData.currentLacryma, magData);
            SingletonMonoBehaviour<UtilityManager>.Ins.SetDeckBonusStatus(charaData);
            
        }
        #endregion


        // Count of base-slot abilities to grant, using the same floor interpolation with the
        // ability min and max.
        var maxAbility = Interpolate(_saveData.currentDungeon.CurrentFloor, _systemVariableMaster.mUGENPrm.pTAddStatusBoost.BoostAbilityMin, _systemVariableMaster.mUGENPrm.pTAddStatusBoost.BoostAbilityMax);

        //ベースのアビリティ追加
        int[] abilities = {8, 12, 14, 18};
        
        for (int i = 0; i < maxAbility; i++)
        {
            var pick = CALBETECRandom.Range(0, abilities.Length);
            // Reads the ability ID currently in the picked slot and grants that same ability again
            // through SetAbility.
            var abilityid = charaData.PlayerData.currentLacryma.AbilityMatrices.Find(ab => ab.MATRIX_ID == abilities[pick]).ID;
            var abilityList = abilities.ToList();
            abilityList.Remove(abilities[pick]);
            abilities = abilityList.ToArray();
            _saveData.SetAbility(charaData.PlayerData.currentLacryma, abilityid);
            var ability = SingletonMonoBehaviour<GameManager>.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == abilityid);
            var e = ability.VALUE;
            // Applies the ability's VALUE directly. HP raises current and max HP, MP raises Mp,
            // currentMp and MpGain, and HEAL raises Luc. DODGE and unlisted types change no stat
            // here.
            switch (ability.eVALUTYPE)
            {
                case ABILITY.EABILITYTYPE.HP:
                    charaData.currentHp += e;
                    charaData.Hp += e;
                    break;
                case ABILITY.EABILITYTYPE.MP:
                    charaData.Mp += e;
                    charaData.currentMp += e;
                    charaData.MpGain += e;
                    break;
                case ABILITY.EABILITYTYPE.ATTACK:
                    charaData.Atk += e;
                    break;
                case ABILITY.EABILITYTYPE.DEFENSE:
                    charaData.Def += e;
                    break;
                case ABILITY.EABILITYTYPE.HEAL:
                    charaData.Luc += e;
                    break;
                case ABILITY.EABILITYTYPE.DODGE:
                    break;
            }
        }
    }

    /// <summary>
    /// Maps a floor to a count between Min and Max. Below BoostFloorMin it returns Min, and above
    /// BoostFloorMax it returns Max. Otherwise t is measured from 1 up to BoostFloorMax and Lerp is
    /// rounded. For example, with BoostFloorMax 50, input 26, Min 2 and Max 10: t = 25/49 ≈ 0.51,
    /// Lerp ≈ 6.08, and the result is 6.
    /// </summary>
    public int Interpolate(int inputValue, int Min, int Max)
    {
        Debug.Log("==> Call Interpolate Input value: " + inputValue.ToString());
        int x1 = _systemVariableMaster.mUGENPrm.pTAddStatusBoost.BoostFloorMax;  // 最大の入力値
        int x0 = _systemVariableMaster.mUGENPrm.pTAddStatusBoost.BoostFloorMin;   // 最小の入力値
        // 入力値が範囲外ならば、近い方の出力値を返す
        if (inputValue < x0) {
            Debug.Log("Interpolate  Returning Min: " + Min.ToString());
            return Min;
        }
        if (inputValue > x1) {
            Debug.Log("Interpolate Returning Max: " + Max.ToString());
            return Max;
        }

        // 入力値を0 - 1の間に正規化
        float t = (float)(inputValue - 1) / (float)(x1 - 1);
        Debug.Log("Interpolate Normalized t: " + t.ToString());

        // 正規化した値を使って、出力範囲内で補間する
        int value = Mathf.RoundToInt(Mathf.Lerp(Min, Max, t));
        Debug.Log("Interpolate value: " + value.ToString());

        return value; // この関数は整数値を返すので、Mathf.Lerpの結果を整数に変換しています。
    }

    /// <summary>
    /// Overload that shows a player name board for the given eCHARAID instead of the behaviour's
    /// CHARAID. The enemy branch is the same as in the other overload.
    /// </summary>
    void PlayNameBoard(CUT.Behavior b, CHAR.ECHARAID eCHARAID)
    {
        switch (b.NAMEBOARD_ID_DATA.OBJIDTYPE)
        {
            case CUT.EOBJIDTYPE.PLAYER:
                SingletonMonoBehaviour<UtilityManager>.Ins.SetNameBoard(eCHARAID, b.NAMEBOARD_POS, ENEMY.EENEMYID.EN_ID000, ENAMEBOARDTYPE.CUTCHARA, adjustY: b.NAMEBOARD_ADJUSTY, add: b.NAMEBOARD_ADD, guildteam: b.NAMEBOARD_GUILD);
                break;
            case CUT.EOBJIDTYPE.ENEMY:

                var EENEMYID = b.NAMEBOARD_ID_DATA.ENEMYID;
                // Boss IDs go through ChangeEnemyBoss. EN_CUT_01 is first swapped for the cut-in
                // enemy held in _cutSceneManager_In, so the board names the actual boss.
                if (EENEMYID == ENEMY.EENEMYID.EN_CUT_01 || EENEMYID == ENEMY.EENEMYID.EN_LASTBOSS || EENEMYID == ENEMY.EENEMYID.EN_TRUELASTBOSS || EENEMYID == ENEMY.EENEMYID.EN_TRUELASTBOSS_S)
                {
                    if (EENEMYID == ENEMY.EENEMYID.EN_CUT_01) // カットインボス処理
                    {
                        EENEMYID = _cutSceneManager_In.CUT_ENEMYID;
                    }

                    EENEMYID = SingletonMonoBehaviour<UtilityManager>.Ins.ChangeEnemyBoss(EENEMYID);

                }

                SingletonMonoBehaviour<UtilityManager>.Ins.SetNameBoard(b.NAMEBOARD_ID_DATA.CHARAID, b.NAMEBOARD_POS, EENEMYID, ENAMEBOARDTYPE.ENEMY);
                break;
        }
    }
    /// <summary>
    /// Shows a name board with the behaviour's own IDs. Player boards get the Y adjustment, add and
    /// guild options, while enemy boards get only position and type.
    /// </summary>
    void PlayNameBoard(CUT.Behavior b)
    {
        switch (b.NAMEBOARD_ID_DATA.OBJIDTYPE)
        {
            case CUT.EOBJIDTYPE.PLAYER:
                SingletonMonoBehaviour<UtilityManager>.Ins.SetNameBoard(b.NAMEBOARD_ID_DATA.CHARAID, b.NAMEBOARD_POS, ENEMY.EENEMYID.EN_ID000, ENAMEBOARDTYPE.CUTCHARA, adjustY: b.NAMEBOARD_ADJUSTY, add: b.NAMEBOARD_ADD, guildteam: b.NAMEBOARD_GUILD);
                break;
            case CUT.EOBJIDTYPE.ENEMY:

                var EENEMYID = b.NAMEBOARD_ID_DATA.ENEMYID;
                if (EENEMYID == ENEMY.EENEMYID.EN_CUT_01 || EENEMYID == ENEMY.EENEMYID.EN_LASTBOSS || EENEMYID == ENEMY.EENEMYID.EN_TRUELASTBOSS || EENEMYID == ENEMY.EENEMYID.EN_TRUELASTBOSS_S)
                {
                    if (EENEMYID == ENEMY.EENEMYID.EN_CUT_01) // カットインボス処理
                    {
                        EENEMYID = _cutSceneManager_In.CUT_ENEMYID;
                    }

                    EENEMYID = SingletonMonoBehaviour<UtilityManager>.Ins.ChangeEnemyBoss(EENEMYID);

                }

                SingletonMonoBehaviour<UtilityManager>.Ins.SetNameBoard(b.NAMEBOARD_ID_DATA.CHARAID, b.NAMEBOARD_POS, EENEMYID, ENAMEBOARDTYPE.ENEMY);
                break;
        }
    }

    /// <summary>
    /// Spawns cut-in text under the sub canvas. localPosition is set after SetParent because
    /// SetParent keeps the world position by default. Without that line the text would not be
    /// centred on its parent.
    /// </summary>
    void PlayCutinText(CUT.CutInText cutInText)
    {
        var textGo = Instantiate(_cutInTextPrefab);
        textGo.transform.SetParent(GameManager.Ins.GetSubCanvas().transform);
        textGo.transform.localPosition = Vector3.zero;
        textGo.GetComponent<CutInTextManager>().SetStart(cutInText); 
    }

    /// <summary>
    /// Hides the dungeon pointer, then runs Terminate as a coroutine.
    /// </summary>
    void FinishDungeon()
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayDungeonPointer();

        StartCoroutine(
            Terminate()
        );
    }


    /// <summary>
    /// These helpers use the ?. operator, which tests for C# null only. They return null for a null
    /// obj, but not for a destroyed Unity object.
    /// </summary>
    Button GetButton(GameObject obj) => obj?.GetComponent<Button>();
    CanvasGroup GetCanvasGroup(GameObject obj) => obj?.GetComponent<CanvasGroup>();
    CustomButton GetCustomButton(GameObject obj) => obj?.GetComponent<CustomButton>();
    /// <summary>
    /// Plays the SE SE_LOOP_COUNT times, waiting SE_LOOP_DURATION after each play, including the
    /// last. A count of zero or less plays nothing.
    /// </summary>
    IEnumerator CoRepeatSE(CUT.Behavior behavior)
    {
        for (int i = 0; i < behavior.SE_LOOP_COUNT; i++)
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(behavior.ESE, false);
            yield return new WaitForSeconds(behavior.SE_LOOP_DURATION);
        }
    }

    /// <summary>
    /// Only NONE looks up a target through SETCAMERA_ID. For TOP, or when no object is found, the
    /// camera is left as it is. In both cases the behaviour still waits SETCAMERADURATION and then
    /// advances.
    /// </summary>
    IEnumerator CoSetTargetCamera(CUT.Behavior behavior)
    {
        GameObject targetObj = null;
        switch (behavior.CAMERA_TARGET)
        {
            case CUT.ECAMERAPOS.NONE:
                var targetSET = GetObj(behavior.SETCAMERA_ID, behavior.BSEQ);

                if (targetSET != null)
                {
                    targetObj = targetSET;
                }

                break;
            case CUT.ECAMERAPOS.TOP:
                break;
        }

        if (targetObj != null)
        {
            // The camera is reset before the single target is added, so earlier zoom targets do
            // not stay.
            _battleCamera.ReSetCamera();
            _battleCamera.AddZoomCameraTargetOne(targetObj, behavior.SETCAMERA_PROCAMERA);
        }

        yield return new WaitForSeconds(behavior.SETCAMERADURATION);

        BehaviorWait = false;
        NextBehavior();
    }

    void OpenDoor(GUILD.EGUILDID eGUILDID, QUEST.EQUESTTYPE eQUESTTYPE)
    {
        // Opens character select for the given guild and quest type, with the OK sound.
        var cin = new CharaSelectManager_in();
        cin.eGUILDID = eGUILDID;
        cin.eQUESTTYPE = eQUESTTYPE;

        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);
        SingletonMonoBehaviour<GameManager>.Ins.OpenCharaSelectScreen(cin);
    }

    /// <summary>
    /// Starts a quest with one character. Difficulty and start floor are taken from the quest
    /// master entry.
    /// </summary>
    void OpenDungeonScreen(QUEST.EQUESTID eQUESTID, CHAR.ECHARAID eCHARAID, bool tutorialFlg = false)
    {
        ShortCutUIManager.Ins.ClearShortCut();
        var din = new DUNGEON.DungeonManager_In();
        din.eQUESTID = eQUESTID;
        din.eDEFFID = GameManager.Ins.questMaster.Quests
            .Find(q => q.ID == eQUESTID).DEFAULT_DIFFICULTY;
        din.startfloor = GameManager.Ins.questMaster.Quests
            .Find(q => q.ID == eQUESTID).StartFloor;
        din.tutorialFlg = tutorialFlg;
        // Amulets are cleared and the party is replaced by a new single-member list, so nothing
        // carries over from an earlier run.
        _saveData.currentAmulet.Clear();

        _saveData.charaDatas = new List<CHAR.CharaData>();
        _saveData.charaDatas.Add(_saveData.PlayableCharacters.Find(
            ch => ch.PlayerData.eCHARAID == eCHARAID
        ));
        SingletonMonoBehaviour<UtilityManager>.Ins.CharaInit(_saveData.charaDatas);

        // 先に歩かせる対象は、キャラクター自身が持っているアミュレットを所持させる
        foreach (var aid in _saveData.charaDatas.Find(ch => ch.PlayerData.eCHARAID == eCHARAID).PlayerData.EAMULETIDs)
        {
            var ad = new AmuletData();
            ad.eAMULETID = aid;


            _saveData.currentAmulet.Add(ad);
        }

        // The BD UI screen is opened before the dungeon screen.
        SingletonMonoBehaviour<GameManager>.Ins.OpenBDUIScreen();
        SingletonMonoBehaviour<GameManager>.Ins.OpenDungeonScreen(din);
    }


    /// <summary>
    /// Destroys every spawned choice button and empties the list, so the next set starts from
    /// nothing.
    /// </summary>
    void QaButtonClean()
    {
        _qaButtnList.ForEach(qa => { Destroy(qa); });
        _qaButtnList.Clear();
    }

    /// <summary>
    /// Same as QaButtonClean for timing buttons, but after a delay so the stopped gauge stays
    /// visible for a moment.
    /// </summary>
    IEnumerator TimingButtonClean(float wait = 1f)
    {
        yield return new WaitForSeconds(wait);
        _timingButtnList.ForEach(tb => { Destroy(tb); });
        _timingButtnList.Clear();
    }

    /// <summary>
    /// Finds the unique item placed at the current quest, floor and position. It grants that item's
    /// amulet and records the item ID in uniqueItems.
    /// </summary>
    void OpenUniqueItem()
    {
        var uniqueItemData = new UNIQUE.UniqueItemData();
        uniqueItemData.QuestID = _saveData.currentDungeon.qUESTID;
        uniqueItemData.Floor = _saveData.currentDungeon.CurrentFloor;
        uniqueItemData.Adrees = _saveData.currentDungeon.CurrentPos;
        var uit = SingletonMonoBehaviour<GameManager>.Ins.uniqueItemMaster.UniquItems.Find(ui =>
            ui.UniqueItemData.QuestID == uniqueItemData.QuestID &&
            ui.UniqueItemData.Floor == uniqueItemData.Floor &&
            ui.UniqueItemData.Adrees == uniqueItemData.Adrees
        );
        SingletonMonoBehaviour<AMULET.AmuletEffectManager>.Ins.GetAmulet(uit.eAMULETID);
        _saveData.uniqueItems.Add(uit.ID);
    }

    /// <summary>
    /// Handles a choice button. An unaffordable cost plays CANCEL and returns, leaving the buttons
    /// on screen and the behaviour waiting. Otherwise it charges the cost, queues the button's
    /// sub-cuts and advances.
    /// </summary>
    void TouchQAButton(CUT.CutButtonData cutButtonData)
    {
        // This flag is reset before the cost check, so it is cleared even when the choice is
        // refused.
        _eventActionSE_MuteFLG = false;
        var eCOST = cutButtonData.ECOST;
        // An item cost with no items held is charged as LIFE lacryma instead.
        if (eCOST == CUT.ECOST.ITEM)
        {
            if (SingletonMonoBehaviour<GameManager>.Ins.GetSaveData().itemDatas.Count() == 0)
            {
                eCOST = CUT.ECOST.LACRIMA;
            }
        }

        switch (eCOST)
        {
            case CUT.ECOST.JEWEL:
                if (_saveData.JEWEL < cutButtonData.COST_VALUE)
                {
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);
                    Debug.Log("JEWEL　lack of cost");
                    return;
                }

                break;
            case CUT.ECOST.LANTAN:
                if (_saveData.currentDungeon.CurrentLantan < cutButtonData.COST_VALUE)
                {
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);
                    Debug.Log("LANTAN　lack of cost");
                    return;
                }

                break;
            case CUT.ECOST.LACRIMA:
                // With no LIFE entry the balance counts as 0, so any positive cost is refused.
                int currentLi = 0;
                if(_saveData.lacrimaDatas.Count(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE) > 0)
                {
                    currentLi = _saveData.lacrimaDatas.Find(l => l.eLACRIMAID == LA.ELACRIMAID.LIFE).Number;
                }
                if (currentLi < cutButtonData.COST_VALUE)
                {
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.CANCEL);
                    Debug.Log("LACRIMA　lack of cost");
                    return;
                }

                break;
        }

        {
            // Success path. Buttons are removed and the wait flag is cleared before the cost is
            // deducted and the sequence continues.
            QaButtonClean();
            BehaviorWait = false;
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.OK);

            switch (eCOST)
            {
                case CUT.ECOST.JEWEL:
                    _saveData.JEWEL -= cutButtonData.COST_VALUE;
                    break;
                case CUT.ECOST.LANTAN:
                    _saveData.currentDungeon.CurrentLantan -= cutButtonData.COST_VALUE;
                    break;
                case CUT.ECOST.LACRIMA:
                    // Lacryma is spent by passing a negative Number to GetLacrima with DECREMENT,
                    // which goes through the lacryma UI component.
                    LacrimaData lacrimaData = new LacrimaData();
                    lacrimaData.eLACRIMAID = LA.ELACRIMAID.LIFE;
                    lacrimaData.Number = -cutButtonData.COST_VALUE;
                    _bDUILacrimaManager =
                        SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(EUIOBJ.LACRIMA)
                            .GetComponent<BDUILacrimaManager>();
                    _bDUILacrimaManager.GetLacrima(lacrimaData, EFFECTTYPE.DECREMENT);
                    break;
                case CUT.ECOST.ITEM:
                    // Item cost drops the item at index 0. No affordability check runs here, since
                    // an empty item list was already turned into LACRIMA above.
                    _bDUiItem.GetComponent<BDUIItemManager>().DropItem(0);
                    break;
            }
            // A zero duration hides the pick-up UI at once. Any other value uses the shared
            // BDUIPickUpWait, not the button's own duration.
            if (cutButtonData.PIUPBDUI_OFF_DURATION == 0)
            {
                BDUIPickUpOFF();
            }
            else
            {
                StartCoroutine(this.BDUIPickUpOFF(_screenCutVariable.BDUIPickUpWait));
                
            }

            // For this text key, COST_VALUE is used as an index into addCharas to choose the
            // cut-in character.
            if(cutButtonData.TEXT_BUTTON_COMMENT == COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_WHO_SHADOW)
            {
                _cutSceneManager_In.cutInData.eCHARAID = _cutSceneManager_In.addCharas[cutButtonData.COST_VALUE];
            }

            AddSubCut(cutButtonData.SUBCUTPROBs);
            NextBehavior();
        }
    }

    /// <summary>
    /// flg true locks input on the cut UI and this object, plus the bonfire or shop controls, then
    /// backs up the event system. flg false undoes this, restores the event system, rebuilds
    /// shortcuts and, for SHOP, reselects the backed-up object.
    /// </summary>
    public void SubScreenInitialize(bool flg, COMDATA.ESCREENCUT eSCREENCUT = COMDATA.ESCREENCUT.NONE)
    {
        if (flg)
        {
            ShortCutUIManager.Ins.ClearShortCut();
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointer();
            _cutUiObjectGroup.GetComponent<CanvasGroup>().interactable = false;
            _cutUiObjectGroup.GetComponent<CanvasGroup>().blocksRaycasts = false;

            gameObject.GetComponent<CanvasGroup>().interactable = false;
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = false;

            switch (eSCREENCUT)
            {
                case COMDATA.ESCREENCUT.BONFIRE:
                    // For bonfire, the canvas groups are locked before the objects are
                    // deactivated. On restore they are activated before their groups are unlocked.
                    GetCanvasGroup(_bDUIMenu).interactable = false;
                    GetCanvasGroup(_bDUIMenu).blocksRaycasts = false;
                    GetCanvasGroup(_bDUiItem).interactable = false;
                    GetCanvasGroup(_bDUiItem).blocksRaycasts = false;
                    _bDUiItem.SetActive(false);
                    _bDUIMenu.SetActive(false);
                    break;
                case COMDATA.ESCREENCUT.SHOP:
                    _buttonShopBuy.GetComponent<Button>().interactable = false;
                    _buttonShopUpgrade.GetComponent<Button>().interactable = false;
                    _buttonShopClose.GetComponent<Button>().interactable = false;
                    _buttonCutSceneShops.ForEach(si =>
                    {
                        si.GetComponent<CanvasGroup>().interactable = false;
                        si.GetComponent<CanvasGroup>().blocksRaycasts = false;
                    });
                    break;
            }

            SingletonMonoBehaviour<UtilityManager>.Ins.BackUpEventSystem();
        }
        else
        {
            switch (eSCREENCUT)
            {
                case COMDATA.ESCREENCUT.BONFIRE:
                    _bDUiItem.SetActive(true);
                    _bDUIMenu.SetActive(true);

                    GetCanvasGroup(_bDUIMenu).interactable = true;
                    GetCanvasGroup(_bDUIMenu).blocksRaycasts = true;
                    GetCanvasGroup(_bDUiItem).interactable = true;
                    GetCanvasGroup(_bDUiItem).blocksRaycasts = true;

                    break;
                case COMDATA.ESCREENCUT.SHOP:
                    _buttonShopBuy.GetComponent<Button>().interactable = true;
                    _buttonShopUpgrade.GetComponent<Button>().interactable = true;
                    _buttonShopClose.GetComponent<Button>().interactable = true;
                    _buttonCutSceneShops.ForEach(si =>
                    {
                        si.GetComponent<CanvasGroup>().interactable = true;
                        si.GetComponent<CanvasGroup>().blocksRaycasts = true;
                    });
                    break;
            }

            GameManager.Ins.SwithcDepth(false);

            gameObject.GetComponent<CanvasGroup>().interactable = true;
            gameObject.GetComponent<CanvasGroup>().blocksRaycasts = true;

            _cutUiObjectGroup.GetComponent<CanvasGroup>().interactable = true;
            _cutUiObjectGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
            SingletonMonoBehaviour<UtilityManager>.Ins.RestorationEventSystem();

            ShortCutUIManager.Ins.ClearShortCut();
            CutSceneShortCut();

            // Reselects the shop entry that was focused before the sub-screen opened, if one was
            // backed up.
            if (eSCREENCUT == COMDATA.ESCREENCUT.SHOP)
            {
                if (SingletonMonoBehaviour<UtilityManager>.Ins.GetBackUpEventSystem() != null)
                {
                    TouchShop(SingletonMonoBehaviour<UtilityManager>.Ins.GetBackUpEventSystem());
                }
            }
        }
    }

    /// <summary>
    /// Restore variant without rebuilding shortcuts: it only clears them. blocksRaycasts on this
    /// object's own CanvasGroup is not turned back on here.
    /// </summary>
    public void SubScreenInitializeSkipShortCut()
    {
        GameManager.Ins.SwithcDepth(false);

        gameObject.GetComponent<CanvasGroup>().interactable = true;

        _cutUiObjectGroup.GetComponent<CanvasGroup>().interactable = true;
        _cutUiObjectGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
        SingletonMonoBehaviour<UtilityManager>.Ins.RestorationEventSystem();

        ShortCutUIManager.Ins.ClearShortCut();
    }

    /// <summary>
    /// Restore variant that rebuilds shortcuts with CutSceneShortCut without clearing them first.
    /// As above, only interactable is restored on this object.
    /// </summary>
    public void SubScreenInitializeSkipShortCutCancel()
    {
        GameManager.Ins.SwithcDepth(false);

        gameObject.GetComponent<CanvasGroup>().interactable = true;

        _cutUiObjectGroup.GetComponent<CanvasGroup>().interactable = true;
        _cutUiObjectGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
        SingletonMonoBehaviour<UtilityManager>.Ins.RestorationEventSystem();

        CutSceneShortCut();
    }

    /// <summary>
    /// Handles a timing button. The gauge is stopped and read, the button is disabled against a
    /// second press, and the buttons are removed after 0.5 s. The sub-cut chosen depends on where
    /// the gauge stopped.
    /// </summary>
    void TouchTimingButton(CUT.TimingButtonData cutTimingButtonData, GameObject button)
    {
        float buttonValue = 0;
        ShortCutUIManager.Ins.ClearShortCut();
        button.GetComponent<Button>().enabled = false;
        buttonValue = button.GetComponent<CutButtonManager>().Stop();
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.ACTION);
        StartCoroutine(TimingButtonClean(0.5f));
        BehaviorWait = false;
        StartCoroutine(this.BDUIPickUpOFF(_screenCutVariable.BDUIPickUpWait));
        if (cutTimingButtonData.TTIMINGs != null && cutTimingButtonData.TTIMINGs.Count > 0)
        {
            var correctTiming = 0;
            // Counts thresholds strictly below the stop value in ascending order, then steps back
            // one. That picks the highest threshold below the value, or the first one if none is
            // below. For example, gauges 0.2, 0.5 and 0.8 with value 0.6 give a count of 2 and
            // index 1, which is the 0.5 entry when TTIMINGs is stored in that order.
            foreach (var item in cutTimingButtonData.TTIMINGs.OrderBy(x => x.TIMINGGAGE))
            {
                if (item.TIMINGGAGE >= buttonValue) break;
                correctTiming++;
            }

            if (correctTiming > 0)
            {
                correctTiming--;
            }

            AddSubCut(cutTimingButtonData.TTIMINGs[correctTiming].SUBCUTPROBs);
        }

        // Advances even when no timings are defined, in which case no sub-cut is queued.
        NextBehavior();
    }
}
