/*
 * Runs the dialogue and staging steps of cut scenes. The GetObj overloads turn a behavior's
 * speaker ID or BSEQ into a scene object from OBJLISTs. GetCharaName, StartCinemaTalk and
 * StartTalk use those objects to build the localized line, the portrait panel or the speech
 * bubble, then set animator triggers, optionally zoom the camera, and start a timed or button wait
 * coroutine that paces the next behavior. AddSubCut draws one weighted sub-cut and splices its
 * behaviors into CUTDATA.BEHAVIORs at BehaviorIndex so they play next. _activeFukidashi holds the
 * most recent bubble across StartTalk and EndTalk calls, and the rest of the helpers handle
 * facing, lights, fades, volumes, target choice and UI sizing.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using Cysharp.Threading.Tasks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.UI;
using CINEMA;
using DG.Tweening;
using Debug = UnityEngine.Debug;
using System;
using ENEMY;

public partial class CutSceneManager : MonoBehaviour
{
    /// <summary>
    /// 選択肢抽選による特定のキャラの台詞
    /// </summary>
    /// <param name="subCutProbs"></param>
    private void AddSubCut(List<CUT.SubCutProb> subCutProbs, int indexAdjust = 0)
    {
        // Weights are collected in the same order as subCutProbs, so the index returned by Choose
        // can be used directly on subCutProbs.
        var probList = new List<float>();
        subCutProbs.ForEach(sp =>
        {
            probList.Add(sp.PROB);
        });

        int selectedIndex = SingletonMonoBehaviour<UtilityManager>.Ins.Choose(probList);
        Debug.Log(selectedIndex);
        // The drawn SUBCUTID must exist in _cutSceneMaster.CSs; otherwise Find yields null and
        // reading BEHAVIORs throws a NullReferenceException.
        var subCut = _cutSceneMaster.CSs.Find(obj => obj.ID == subCutProbs[selectedIndex].SUBCUTID).BEHAVIORs;
        
        Debug.Log("抽選されたSUBCUTID :" + subCutProbs[selectedIndex].SUBCUTID);
        Debug.Log("SUBCUT Count :" + subCut.Count);
        Debug.Log("BehaviorIndex:" + BehaviorIndex);
        Debug.Log("CUTDATA Count :" + CUTDATA.BEHAVIORs.Count);
        // Adds the drawn sub-cut ID to the saved screen state's ResumeCutIDs.
        _cutScrreenSave.ResumeCutIDs.Add(subCutProbs[selectedIndex].SUBCUTID);
        //ランダムで出したbehaviorを挿入してく
        int targetIndex = BehaviorIndex;
        foreach (var sc in subCut)
        {
            // Inserts Clone() results rather than the master list's own entries.
            var addSc = sc.Clone();
            // List.Insert accepts an index equal to Count, so only a position strictly past the
            // end falls back to Add. With Count 5 and position 6, 5 < 6 appends. With position 5,
            // Insert(5) also appends. A negative position would throw.
            if (CUTDATA.BEHAVIORs.Count < targetIndex + indexAdjust)
            {
                CUTDATA.BEHAVIORs.Add(addSc);
            }
            else
            {
                CUTDATA.BEHAVIORs.Insert(targetIndex + indexAdjust, addSc);
            }
            Debug.Log("Index:" + targetIndex);
            Debug.Log("CUTDATA Count :" + CUTDATA.BEHAVIORs.Count);

            // Advancing the position keeps the sub-cut's order. Sub-cut [a, b] at position 3
            // becomes a at 3 and b at 4.
            targetIndex++;
        }
    }

    /// <summary>
    /// Matches only PLAYER-type entries by numeric character ID. As a side effect, it makes the
    /// object's CanvasGroup interactable and raycast-blocking. If no entry matches, Find returns
    /// null and .OBJ throws.
    /// </summary>
    public GameObject GetObj(CHAR.ECHARAID id)
    {
        GameObject obj = null;
        Debug.Log("CHARADATA :" + id);
        obj = OBJLISTs.Find(ol => ol.OBJIDTYPE == CUT.EOBJIDTYPE.PLAYER && ol.ID == (int)id).OBJ;
        GetCanvasGroup(obj).interactable = true;
        GetCanvasGroup(obj).blocksRaycasts = true;
        return obj;
    }
    /// <summary>
    /// Matches on ID alone, so the first entry with that number is used whatever its OBJIDTYPE.
    /// Both its shadow and its object are destroyed, but the entry stays in OBJLISTs.
    /// </summary>
    public void PTMemberDestroy(CHAR.ECHARAID eCHARAID)
    {
        var temp = OBJLISTs.Find(ol => ol.ID == (int)eCHARAID);
        Destroy(temp.SHADOW);
        Destroy(temp.OBJ);
    }

    GameObject GetObj(int BSEQ = 0)
    {
        // Returns the first entry whose BSEQ matches. Callers pass a BSEQ that must exist,
        // otherwise .OBJ throws.
        return OBJLISTs.Find(ol => ol.BSEQ == BSEQ).OBJ;
    }
    /// <summary>
    /// Resolution order: the main-character placeholder returns at once. A non-zero BSEQ then gives
    /// a first candidate, but the switch replaces it for PLAYER, ENEMY, OBJECT and FX types. Only
    /// other types, or a party slot that is not filled, keep the BSEQ result, and that result may
    /// be null.
    /// </summary>
    public GameObject GetObj(CUT.ID_DATA id, int BSEQ = 0)
    {
        CHAR.ECHARAID GetID(CHAR.CharaData chara)
        {
            return chara.PlayerData.eCHARAID;
        }

        GameObject obj = null;
        //メインキャラ
        if(id.OBJIDTYPE == CUT.EOBJIDTYPE.PLAYER && id.CHARAID == CHAR.ECHARAID.CH_MAINCHARA)
        {
            // CH_MAINCHARA is a placeholder resolved through save data to whichever character is
            // the main one.
            var charaData = _saveData.GetMainCharaData();
            Debug.Log("CHARADATA :" + charaData.PlayerData.eCHARAID);
            return OBJLISTs.Find(ol => ol.OBJIDTYPE == CUT.EOBJIDTYPE.PLAYER && ol.ID == (int)charaData.PlayerData.eCHARAID).OBJ;
        }


        if (BSEQ != 0)
        {

            obj = OBJLISTs.Find(ol => ol.BSEQ == BSEQ).OBJ;
        }

        switch (id.OBJIDTYPE)
        {
            case CUT.EOBJIDTYPE.PLAYER:

                switch (id.CHARAID)
                {
                    case CHAR.ECHARAID.CH_PTSEQ_1:
                        // charaDatas[1] is the second party member, so CH_PTSEQ_1 needs at least
                        // two members. With only one, obj keeps the BSEQ result.
                        if (_saveData.charaDatas.Count >= 2)
                        {
                            obj = GetObj(GetID(_saveData.charaDatas[1]));
                        }
                        break;
                    case CHAR.ECHARAID.CH_PTSEQ_2:
                        if (_saveData.charaDatas.Count >= 3)
                        {
                            obj = GetObj(GetID(_saveData.charaDatas[2]));
                        }
                        break;
                    default:
                        obj = GetObj(GetCharaID(id.CHARAID));

                        break;
                }
                break;
            case CUT.EOBJIDTYPE.ENEMY:
                obj = OBJLISTs.Find(ol => ol.OBJIDTYPE == CUT.EOBJIDTYPE.ENEMY && ol.ID == (int)id.ENEMYID).OBJ;
                break;
            case CUT.EOBJIDTYPE.OBJECT:
                obj = OBJLISTs.Find(ol => ol.OBJIDTYPE == CUT.EOBJIDTYPE.OBJECT && ol.ID == (int)id.EN_STOBJID).OBJ;
                break;
            case CUT.EOBJIDTYPE.FX:
                // FX entries are found by BSEQ rather than ID. With the default BSEQ 0, the first
                // FX entry with BSEQ 0 is returned.
                obj = OBJLISTs.Find(ol => ol.OBJIDTYPE == CUT.EOBJIDTYPE.FX && ol.BSEQ == BSEQ).OBJ;
                break;

        }

        return obj;
    }


    /// <summary>
    /// 発言キャラの名前を取得
    /// </summary>
    /// <param name="behavior"></param>
    /// <returns></returns>
    private string GetCharaName(CUT.Behavior behavior)
    {
        // Returns "" when no object resolves, the player's ECHARAID name for player characters,
        // and "CH_Enemy" for every non-player. Callers append it to the talk key, so eCUTTALK X
        // spoken by CH_A reads string key "X_CH_A".
        string name = "";

        var obj = GetObj(behavior.TALK_ID,behavior.BSEQ);
        if (obj != null)
        {
            var chara = obj.GetComponent<CAM.CutSceneActionManager>().charaData;
            if (chara.eCHARATYPE == COMDATA.ECHARATYPE.PLAYER)
            {
                name = chara.PlayerData.eCHARAID.ToString();
            }
            else
            {
                name = "CH_Enemy";
            }

        }

        return name;
    }

    private bool IsDungeon()
    {
        // True only when both the game manager's dungeon screen and the save's current dungeon are
        // set.
        if (SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon() == null || _saveData.currentDungeon == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 会話開始
    /// </summary>
    /// <param name="behavior"></param>
    public void StartCinemaTalk(CUT.Behavior behavior)
    {
        ENEMY.Enemy bossEnemy = null;
        // _abyssTalkSkipFlg is only ever set to true in this file and is checked only here. Once
        // true, the checks below are skipped for later talks.
        if (IsDungeon() && !_abyssTalkSkipFlg)
        {
            // Any cut whose ID name contains "INCOMING" sets the flag when the current dungeon is
            // a MUGEN quest, whatever the party is.
            if(CUTDATA.ID.ToString().Contains("INCOMING") && _saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.MUGEN)
            {
                _abyssTalkSkipFlg = true; 
            }

            switch (CUTDATA.ID)
            {
                case CUT.ECUTID.EVENT_INCOMING_Gajil_01:
                case CUT.ECUTID.EVENT_INCOMING_Gajil_02:
                case CUT.ECUTID.EVENT_INCOMING_Gajil_03:
                case CUT.ECUTID.EVENT_INCOMING_Gajil_04:
                case CUT.ECUTID.EVENT_INCOMING_Gajil_05:
                case CUT.ECUTID.EVENT_INCOMING_FT_01:
                case CUT.ECUTID.EVENT_INCOMING_FT_02:
                case CUT.ECUTID.EVENT_INCOMING_FT_03:
                case CUT.ECUTID.EVENT_INCOMING_FT_04:
                case CUT.ECUTID.EVENT_INCOMING_FT_05:
                        // FindIndex returns -1 when no party member has that character ID. So
                        // these INCOMING cuts set the flag only when the character they name is
                        // already in the party.
                        if(_saveData.charaDatas.FindIndex(cd => cd.PlayerData.eCHARAID == CHAR.ECHARAID.CH_Gajil) != -1)
                    {
                        _abyssTalkSkipFlg = true;
                    }
                    break;
                case CUT.ECUTID.EVENT_INCOMING_Jubia_01:
                case CUT.ECUTID.EVENT_INCOMING_Jubia_02:
                case CUT.ECUTID.EVENT_INCOMING_Jubia_03:
                case CUT.ECUTID.EVENT_INCOMING_Jubia_04:
                case CUT.ECUTID.EVENT_INCOMING_Jubia_05:
                    if (_saveData.charaDatas.FindIndex(cd => cd.PlayerData.eCHARAID == CHAR.ECHARAID.CH_Jubia) != -1)
                    {
                        _abyssTalkSkipFlg = true;
                    }
                    break;
                case CUT.ECUTID.EVENT_INCOMING_Laxus_01:
                case CUT.ECUTID.EVENT_INCOMING_Laxus_02:
                case CUT.ECUTID.EVENT_INCOMING_Laxus_03:
                case CUT.ECUTID.EVENT_INCOMING_Laxus_04:
                case CUT.ECUTID.EVENT_INCOMING_Laxus_05:
                    if (_saveData.charaDatas.FindIndex(cd => cd.PlayerData.eCHARAID == CHAR.ECHARAID.CH_Laxus) != -1)
                    {
                        _abyssTalkSkipFlg = true;
                    }
                    break;
                case CUT.ECUTID.EVENT_INCOMING_Mirajane_01:
                case CUT.ECUTID.EVENT_INCOMING_Mirajane_02:
                case CUT.ECUTID.EVENT_INCOMING_Mirajane_03:
                case CUT.ECUTID.EVENT_INCOMING_Mirajane_04:
                case CUT.ECUTID.EVENT_INCOMING_Mirajane_05:
                    if (_saveData.charaDatas.FindIndex(cd => cd.PlayerData.eCHARAID == CHAR.ECHARAID.CH_Mirajane) != -1)
                    {
                        _abyssTalkSkipFlg = true;
                    }
                    break;
            }
        }

        CinematicUiManager.CinematicTalkViewData cinematicTalkViewData = new CinematicUiManager.CinematicTalkViewData();

        string name = GetCharaName(behavior);
        // The string key combines the talk ID and the speaker name, so each speaker can have its
        // own text for the same talk ID.
        string resultText = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, behavior.eCUTTALK.ToString() + "_" + name);
        Debug.Log("TALK ID:" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, behavior.eCUTTALK.ToString() + "_" + name));
        cinematicTalkViewData.TALKMSG = resultText;

        cinematicTalkViewData.DURATION = behavior.FUKIDASHI_DURATION;
        cinematicTalkViewData.FACETYPE = behavior.FACETYPE;
        // FUKIDASHI_FLIP true places the panel on the left, and false on the right.
        if (behavior.FUKIDASHI_FLIP)
        {
            cinematicTalkViewData.POS = CINEMA_TALKPOS.LEFT;
        }
        else
        {
            cinematicTalkViewData.POS = CINEMA_TALKPOS.RIGHT;
        }
        cinematicTalkViewData.CHARATYPE = behavior.TALK_ID.OBJIDTYPE;
        switch (behavior.TALK_ID.OBJIDTYPE)
        {
            case CUT.EOBJIDTYPE.PLAYER:
                if (behavior.TALK_ID.CHARAID == CHAR.ECHARAID.CH_MAINCHARA)
                {
                    var charaData = _saveData.GetMainCharaData();
                    var charaMaster = SingletonMonoBehaviour<GameManager>.Ins.charaMaster;
                    cinematicTalkViewData.IMAGE = charaMaster.Charas.Find(ch => ch.ID == charaData.PlayerData.eCHARAID).IMGFACE;
                    cinematicTalkViewData.NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT,charaData.PlayerData.eCHARAID.ToString());
                }
                else
                {
                    // Both the portrait and the display name are looked up from the ID that
                    // GetCharaID returns. A missing master entry makes .IMGFACE throw.
                    cinematicTalkViewData.IMAGE = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(ch => ch.ID == GetCharaID(behavior.TALK_ID.CHARAID)).IMGFACE;
                    cinematicTalkViewData.NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT,GetCharaID(behavior.TALK_ID.CHARAID).ToString());
                }
                cinematicTalkViewData.GRADIENT = behavior.TALK_FACEGRADIENT;
                break;
            case CUT.EOBJIDTYPE.ENEMY:
                // bossEnemy is set for every enemy speaker, not only bosses, and the boss-text
                // override below keys off it.
                ENEMY.EENEMYID enmeyid = behavior.TALK_ID.ENEMYID;

                //会話IDにこれを使った場合は後続の敵データと被るためただEN_CUT_01にするくらいなら処理を削り不具合を減らすように調整
                if (enmeyid == ENEMY.EENEMYID.EN_CUT_01 || enmeyid == ENEMY.EENEMYID.EN_LASTBOSS || enmeyid == ENEMY.EENEMYID.EN_TRUELASTBOSS || enmeyid == ENEMY.EENEMYID.EN_TRUELASTBOSS_S)
                {
                    if (enmeyid == ENEMY.EENEMYID.EN_CUT_01)
                    {
                        // EN_CUT_01 is a placeholder replaced by the enemy ID stored on
                        // _cutSceneManager_In. The result, like the three last-boss IDs, then goes
                        // through ChangeEnemyBoss before the master lookup.
                        enmeyid = _cutSceneManager_In.CUT_ENEMYID;
                    }
                    enmeyid = SingletonMonoBehaviour<UtilityManager>.Ins.ChangeEnemyBoss(enmeyid);
                }

                bossEnemy = SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs.Find(ch => ch.ID == enmeyid);
                cinematicTalkViewData.NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT,bossEnemy.ID.ToString());
                break;
            default:

                // Other speaker types are found by BSEQ, and their numeric ID is read as a
                // character ID for the portrait and name.
                var objList = OBJLISTs.Find(ol => ol.BSEQ == behavior.BSEQ);
                var id = (CHAR.ECHARAID)objList.ID;

                cinematicTalkViewData.IMAGE = SingletonMonoBehaviour<GameManager>.Ins.charaMaster.Charas.Find(ch => ch.ID == id).IMGFACE;
                cinematicTalkViewData.NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT,id.ToString());
                break;
        }

        //是正済みボスの場合は会話中にボスの名前を表示しない
        if(behavior.TALK_OVERRIDENAME)
        {
            // Replaces whatever name the switch chose with the shared override text.
            cinematicTalkViewData.NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT,COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_CUT_OVERRIDENAME);
        }

        // -1 means no substitution. Otherwise the player character at that BSEQ supplies VALUE for
        // the formatted message.
        if (behavior.TALK_CHANGE_BSEQ_VALUE_NAME != -1)
        {
            StringConv temp1 = new StringConv();
            temp1.format = cinematicTalkViewData.TALKMSG;
            temp1.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, GetObj(behavior.TALK_CHANGE_BSEQ_VALUE_NAME).GetComponent<CAM.CutSceneActionManager>().charaData.PlayerData.eCHARAID.ToString());
            cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(temp1, false);
        }

        // Each formatting pass takes the previous pass's output as its format. Running the VALUE
        // pass twice would fill VALUE from the BSEQ character first and then from the main
        // character.
        if (behavior.TALK_CHANGE_MAIN_VALUE_NAME)
        {
            StringConv temp1 = new StringConv();
            temp1.format = cinematicTalkViewData.TALKMSG;
            temp1.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _saveData.GetMainCharaData().PlayerData.eCHARAID.ToString());
            cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(temp1, false);
        }

        // Whenever a main character exists, CHARA_NAME is filled with its localized name. This
        // pass runs after the VALUE passes.
        if (_saveData.GetMainCharaData() != null)
        {
            StringConv temp1 = new StringConv();
            temp1.format = cinematicTalkViewData.TALKMSG;
            temp1.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, _saveData.GetMainCharaData().PlayerData.eCHARAID.ToString());
            cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(temp1, false);
        }

        if(behavior.TALK_ID.OBJIDTYPE == CUT.EOBJIDTYPE.ENEMY)
        {
            //ボス戦固有のテキストがある場合はそっちを優先する
            if(bossEnemy != null)
            {
                // These boss IDs replace the whole message with a fixed string looked up by a
                // magic ID name. The earlier substitutions are discarded for them. Enemies not
                // listed keep the built message.
                switch (bossEnemy.ID)
                {
                    case ENEMY.EENEMYID.EN_ACNOROGIA_H:
                        cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_ACNOROGIA_H_03.ToString());
                        break;
                    case ENEMY.EENEMYID.EN_ACNOROGIA_EX:
                        cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_ACNOROGIA_H_04.ToString());
                        break;
                    case ENEMY.EENEMYID.EN_IRENE:
                        cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_IRENE_02.ToString());
                        break;
                    case ENEMY.EENEMYID.EN_IRENE_EX:
                        cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_IRENE_03.ToString());
                        break;
                    case ENEMY.EENEMYID.EN_AUGUST:
                        cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_AUGUST_03.ToString());
                        break;
                    case ENEMY.EENEMYID.EN_AUGUST_EX:
                        cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_AUGUST_04.ToString());
                        break;
                    case ENEMY.EENEMYID.EN_MARDGEAL:
                        cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_MARDGEAL_02.ToString());
                        break;
                    case ENEMY.EENEMYID.EN_MARDGEAL_EX:
                        cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_MARDGEAL_04.ToString());
                        break;
                    case ENEMY.EENEMYID.EN_HADES:
                        cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_HADES_01.ToString());
                        break;
                    case ENEMY.EENEMYID.EN_HADES_EX:
                        cinematicTalkViewData.TALKMSG = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, MAGIC.EMAGICID.MG_HADES_05.ToString());
                        break;
                }
            }
        }

        SingletonMonoBehaviour<CinematicUiManager>.Ins.SetTalk(cinematicTalkViewData);

        //wait
        if (behavior.WAITBUTTONDURATION != 0f)
        {
            StartCoroutine(WaitBehavior(behavior.FUKIDASHI_DURATION));
        }
        else
        {
            StartCoroutine(Wait_buttonEvent(true, true));
        }


        //playercharaのアニメーション変更
        var obj = GetObj(behavior.TALK_ID,behavior.BSEQ);
        if (behavior.TALK_TRIGGER != "")
        {
            // Clearing every pending trigger first stops triggers left over from earlier behaviors
            // from firing together with the new one.
            ResetTriggers(obj.GetComponent<Animator>());
            obj.GetComponent<Animator>().SetTrigger(behavior.TALK_TRIGGER);
        }

        //拡大処理
        if (behavior.ZoomFlg && CUTDATA.TALKZOOM)
        {
            _battleCamera.AddZoomCameraTargetOne(obj, behavior.TALK_PROCAMERA);
        }
    }

    /// <summary>
    /// Passes the main character's name only when _screenBDUI exists; otherwise name stays "". In
    /// solo dungeons, two specific main characters swap the HAPPY slip line for a
    /// companion-specific slip line, and every other case passes CUTTALK_NONE.
    /// </summary>
    public void StartStory(CUT.Behavior behavior)
    {

        string name = "";
        if (_screenBDUI != null)
        {
            CHAR.CharaData charaData = _saveData.GetMainCharaData();
            name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT,charaData.PlayerData.eCHARAID.ToString());
        }

        CUT.ECUTTALK slipCharaTalk = CUT.ECUTTALK.CUTTALK_NONE;

        if (IsDungeon())
        {
            if(_saveData.currentDungeon.eQUESTTYPE == QUEST.EQUESTTYPE.SOLO)
            {
                CHAR.ECHARAID mainChara = _saveData.GetMainCharaData().PlayerData.eCHARAID;
                if (mainChara == CHAR.ECHARAID.CH_Wendy)
                {
                    if(behavior.STORY.eCUTTALK == CUT.ECUTTALK.CUTTALK_EVENT_HAPPY_SLIP_000)
                    {
                        slipCharaTalk = CUT.ECUTTALK.CUTTALK_EVENT_Charles_SLIP_000;
                    }

                }else if(mainChara == CHAR.ECHARAID.CH_Gajil)
                {
                    if (behavior.STORY.eCUTTALK == CUT.ECUTTALK.CUTTALK_EVENT_HAPPY_SLIP_000)
                    {
                        slipCharaTalk = CUT.ECUTTALK.CUTTALK_EVENT_Panther_SLIP_000;
                    }
                }

            }

        }

        SingletonMonoBehaviour<CinematicUiManager>.Ins.SetStory(behavior.STORY, name, slipCharaTalk);

        if (behavior.WAITBUTTONDURATION != 0f)
        {
            // The timed wait uses STORY_DURATION. WAITBUTTONDURATION only chooses between timed
            // and button waits.
            StartCoroutine(WaitBehavior(behavior.STORY_DURATION));
        }
        else
        {
            StartCoroutine(Wait_buttonEvent(true, true));
        }
    }

    /// <summary>
    /// A zero duration means a bubble that persists, so the previous bubble is destroyed at once.
    /// Otherwise the previous bubble fades out over the new duration while the new one appears.
    /// </summary>
    public void StartTalk(CUT.Behavior behavior)
    {
        if (behavior.FUKIDASHI_DURATION== 0)
        {
            EndTalk();
        }
        else
        {
            if (_activeFukidashi != null)
            {
                StartCoroutine(_activeFukidashi.GetComponent<FukidashiManager>().FadeAndSelfDestruct(behavior.FUKIDASHI_DURATION));
            }
        }

        // The new bubble becomes _activeFukidashi. Earlier bubbles that are already fading are not
        // tracked any longer.
        _activeFukidashi = Instantiate(_fukidashiPrefab);
        _activeFukidashi.GetComponent<Canvas>().sortingOrder = behavior.FUKIDASHI_SORTINGORDER;

        string name = GetCharaName(behavior);
        string result = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, behavior.eCUTTALK.ToString() + "_" + name);
        Debug.Log("TALK ID:" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, behavior.eCUTTALK.ToString() + "_" + name));
        _startTark_talkPrm.eTALK_ANIME_TYPE = behavior.FUKIDASHITYPE;
        _startTark_talkPrm.MSG = result;
        _startTark_talkPrm.WITE = behavior.FUKIDASHI_DURATION;
        _startTark_talkPrm.SORTINGORDER = behavior.FUKIDASHI_SORTINGORDER;
        // Zero duration uses TalkKeep, so the bubble stays until EndTalk or the next zero-duration
        // StartTalk. A non-zero duration uses TalkStart.
        if (behavior.FUKIDASHI_DURATION != 0)
        {
            _activeFukidashi.GetComponent<FukidashiManager>().TalkStart(_startTark_talkPrm);

        }
        else
        {
            _activeFukidashi.GetComponent<FukidashiManager>().TalkKeep(_startTark_talkPrm);
        }

        var obj = GetObj(behavior.TALK_ID, behavior.BSEQ);
        //生成したキャラのAnimatorを取得
        if (behavior.TALK_TRIGGER != "")
        {
            ResetTriggers(obj.GetComponent<Animator>());
            obj.GetComponent<Animator>().SetTrigger(behavior.TALK_TRIGGER);
        }

        // Parenting with worldPositionStays false puts the bubble in the speaker's local space,
        // where the offset is added. For example, local (0,0) plus adjust (1.5,2) gives (1.5,2)
        // from the speaker.
        _activeFukidashi.transform.SetParent(obj.transform, false);
        var p = _activeFukidashi.transform.localPosition;
        p.x = p.x + behavior.FUKIDASHIADDJUST_X;
        p.y = p.y + behavior.FUKIDASHIADDJUST_Y;
        _activeFukidashi.transform.localPosition = p;
        // SetParent keeps world position by default, so the bubble stays where it was placed under
        // the mask window. It does not follow the speaker afterwards.
        _activeFukidashi.transform.SetParent(_maskWindow.transform);
        // Rotation is set after reparenting, so the speaker's rotation does not carry over to the
        // bubble.
        _activeFukidashi.transform.localRotation = _quaternion_zero;
        _activeFukidashi.GetComponent<FukidashiManager>().FukidashiFlip(behavior.FUKIDASHI_FLIP);

        if (behavior.WAITBUTTONDURATION != 0f)
        {
            // With a timed wait and zero duration, no fade starts and WaitBehavior gets 0, so the
            // bubble persists. With a button wait, no fade starts either, and the bubble stays
            // until it is replaced or EndTalk runs.
            if (behavior.FUKIDASHI_DURATION != 0)
            {
                StartCoroutine(_activeFukidashi.GetComponent<FukidashiManager>().FadeAndSelfDestruct(behavior.FUKIDASHI_DURATION));
            }
            StartCoroutine(WaitBehavior(behavior.FUKIDASHI_DURATION));
        }
        else
        {
            StartCoroutine(Wait_buttonEvent(true, true));
        }

        if (behavior.ZoomFlg && CUTDATA.TALKZOOM)
        {
            _battleCamera.AddZoomCameraTargetOne(obj, behavior.TALK_PROCAMERA);
        }
    }

    public void EndTalk()
    {
        // The null check lets EndTalk be called repeatedly or with no bubble.
        if (_activeFukidashi != null)
        {
            Destroy(_activeFukidashi);
            _activeFukidashi = null;
        }
    }


    /// <summary>
    /// キャラとの向きを調整
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="flip"></param>
    public void FlipTalk(GameObject obj, bool flip)
    {
        // Acts only when flip is true. The sprite faces away from DCHARA by local x: DCHARA left
        // of obj gives flipX false, otherwise true. When flip is false, the sprite is left
        // unchanged.
        var flp = obj.GetComponent<SpriteRenderer>().flipX;

        //trueはオブジェクトの反対側
        if (flip)
        {
            if (DCHARA.transform.localPosition.x < obj.transform.localPosition.x)
            {
                obj.GetComponent<SpriteRenderer>().flipX = false;
                return;
            }
            obj.GetComponent<SpriteRenderer>().flipX = true;
        }
    }

    /// <summary>
    /// ライトのスポーン設定
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="pos"></param>
    /// <param name="inte"></param>
    /// <param name="range"></param>
    /// <param name="color"></param>
    /// <param name="tag"></param>
    public void SetLight(GameObject obj, Vector3 pos = new Vector3(), float inte = 0, float range = 0, Color color = default, string tag = "", Quaternion rotation = new Quaternion(), LightType type = LightType.Point, bool riderflg = false)
    {
        // Creates a new child GameObject with a pixel-lit Light on each call. With the defaults,
        // intensity and range are 0 and color is default (all zero), so callers must pass values
        // for a visible light.
        GameObject go = new GameObject();
        if (tag != "") { go.tag = tag; }
        go.transform.SetParent(obj.transform);
        go.transform.localPosition = pos;
        go.transform.localRotation = rotation;
        go.AddComponent<Light>();

        go.GetComponent<Light>().type = type;
        go.GetComponent<Light>().renderMode = LightRenderMode.ForcePixel;
        go.GetComponent<Light>().intensity = inte;
        go.GetComponent<Light>().range = range;
        go.GetComponent<Light>().color = color;
        go.GetComponent<Light>().enabled = true;
    }



    public IEnumerator InitTarget()
    {
        // Waits 0.3 s before scanning positions. BCHARENEMYs must be non-empty, since index 0 is
        // used when nothing is found.
        yield return new WaitForSeconds(0.3f);
        float maxX = 0f;
        int no1seq = 0;

        int count = 0;
        BCHARENEMYs.ForEach(be =>
        {
            // maxX 0 doubles as "not set yet", so an entry at x 0 is replaced by the next entry
            // whatever its x. With x values -2 and -1, the second wins because -1 > -2.
            if (maxX == 0f)
            {
                maxX = be.transform.localPosition.x;
                no1seq = count;
            }
            else if(be.transform.localPosition.x > maxX)
            {
                {
                    maxX = be.transform.localPosition.x;
                    no1seq = count;
                }
            }
            count++;
        });



        // Only the entry with the largest local x gets SetTarget(false).
        BCHARENEMYs[no1seq].GetComponent<BattleTargetManager>().SetTarget(false);
    }

    /// <summary>
    /// フェードエフェクト
    /// </summary>
    /// <param name="eFADETYPE"></param>
    /// <param name="fadeblackflg"></param>
    /// <param name="wait"></param>
    public void StartFade(FadeManager.EFADETYPE eFADETYPE, bool fadeblackflg = false,float wait = 0.2f,bool forceblack = false)
    {
        // Each call instantiates a separate fade object under this manager at local origin, and
        // FadeManager runs the fade itself.
        GameObject _fadePrefab = Instantiate(FadePrefab);
        _fadePrefab.transform.SetParent(this.gameObject.transform, false);
        _fadePrefab.transform.localPosition = new Vector3(0, 0);
        _fadePrefab.GetComponent<FadeManager>().Fade(eFADETYPE, fadeblackflg, wait,forceblack);
    }

    IEnumerator CoVolume(CUT.Behavior behavior)
    {
        // Without a profile, the parameter list is applied and the coroutine waits
        // VOLUME_DURATION. With a profile, it turns the battle-camera volume on, swaps the main
        // camera's profile and disables depth, then ends in the same frame with no wait.
        if (behavior.VOLUME_PROFILE == null)
        {
            _gameManager.SetProcessing(behavior.VOLUMEPARMS, GameManager.ECAMERATYPE.EMAINCAMERA,false);
            yield return new WaitForSeconds(behavior.VOLUME_DURATION);
        }
        else
        {
            _battleCamera.SwitchVolume(true);
            SingletonMonoBehaviour<GameManager>.Ins.mainCameraObject.GetComponent<Volume>().profile = behavior.VOLUME_PROFILE;



            SingletonMonoBehaviour<GameManager>.Ins.SwithcDepth(false);
        }
    }

    IEnumerator CoVolume(List<COMDATA.VolumeParm> VOLUMEPARMS, float wait = 0.2f)
    {
        // Applies the parameter list to the main camera, then waits `wait` seconds, 0.2 by
        // default, so a caller yielding on it is paced.
        _gameManager.SetProcessing(VOLUMEPARMS, GameManager.ECAMERATYPE.EMAINCAMERA,false);
        yield return new WaitForSeconds(wait);
    }

    void SetSize(ENEMY.ESIZE size, GameObject obj)
    {
        // Scales the current sizeDelta, so calling it twice compounds. S: height ×1.2. M: width
        // ×2.8, height ×1.2, so 100×100 becomes 280×120. L/OBJ: width ×3. LL/LAV/XLL: width ×4. XL
        // and unlisted sizes: unchanged.
        switch (size)
        {
            case ENEMY.ESIZE.S:
                obj.GetComponent<RectTransform>().sizeDelta = new Vector3(obj.GetComponent<RectTransform>().sizeDelta.x, obj.GetComponent<RectTransform>().sizeDelta.y * 1.2f);
                break;
            case ENEMY.ESIZE.M:
                obj.GetComponent<RectTransform>().sizeDelta = new Vector3(obj.GetComponent<RectTransform>().sizeDelta.x * 2.8f, obj.GetComponent<RectTransform>().sizeDelta.y * 1.2f);
                break;
            case ENEMY.ESIZE.L:
            case ENEMY.ESIZE.OBJ:
                obj.GetComponent<RectTransform>().sizeDelta = new Vector3(obj.GetComponent<RectTransform>().sizeDelta.x * 3f, obj.GetComponent<RectTransform>().sizeDelta.y);
                break;
            case ENEMY.ESIZE.LL:
            case ENEMY.ESIZE.LAV:
            case ENEMY.ESIZE.XLL:
                obj.GetComponent<RectTransform>().sizeDelta = new Vector3(obj.GetComponent<RectTransform>().sizeDelta.x * 4f, obj.GetComponent<RectTransform>().sizeDelta.y);
                break;
            case ENEMY.ESIZE.XL:
            default:
                break;
        }
    }

    private void ResetTriggers(Animator self)
    {
        // Only trigger parameters are reset; bool, float and int parameters keep their values.
        foreach (var p in self.parameters)
        {
            if (p.type == AnimatorControllerParameterType.Trigger)
                self.ResetTrigger(p.name);
        }
    }

}
