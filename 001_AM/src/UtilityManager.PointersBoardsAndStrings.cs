/*
 * Shared helpers on the UtilityManager singleton cover UI pointers, the description and
 * achievement boards, quest filtering, heal amounts, spawning effects, localized strings, and
 * locking or unlocking input across the game screens. The three pointer objects (dungeon, main and
 * sub) are each created the first time they are set. Each remembers its last target, so a repeat
 * call with the same target neither moves it nor replays the select sound. Only one description
 * board is kept, in _descriptionBoard, while achievement pop-ups are created fresh on every call.
 * The screen-control methods read the open screens from GameManager and either toggle CanvasGroup
 * flags or hand off to that screen's own manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using TMPro;
using static UtilityManager;
//ユーティリティ
public partial class UtilityManager : SingletonMonoBehaviour<UtilityManager>
{
    /// ダンジョンポインターセット処理　/////////
    public void SetDungeonPointer(GameObject target, float adjustx = 0, float adjusty = 0, bool selectSE = false, bool selectVibe = false)
    {
        // When the dungeon pointer is switched off, the method returns before anything is created,
        // moved or played.
        if (!EnableDungeonPointerFlg) return;
        if (_dungeonPointer == null)
        {  
            // A new pointer starts its particle effect, goes under the sub canvas at unit scale
            // and sits on the target without the offsets; the tween below then carries it to the
            // offset position.
            _dungeonPointer = Instantiate(_dungeonPointerPrefab);
            _dungeonPointer.GetComponent<ParticleSystem>().Play();//プレハブにPLAYを付けた
            _dungeonPointer.transform.SetParent(_canvasSub.transform);
            _dungeonPointer.transform.localScale = new Vector3(1, 1);
            _dungeonPointer.transform.position = target.transform.position;
        }
        // A repeat call with the same target does nothing, so repeated calls neither restart the
        // move nor play the select sound again.
        if (_prevDungeonPointerTarget != target)
        {
            if (selectSE)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, selectVibe);
            }

            // The running tween is killed first so that two tweens never drive the position at the
            // same time.
            if (_dungeonPointerTween != null) _dungeonPointerTween.Kill();
            // The goal is the target position plus the offsets; for example, a target at (100, 50)
            // with adjusty 10 gives (100, 60). The move lasts PointerMoveWait with the
            // PointerMoveEase curve, both taken from the system variables.
            Vector3 pos = new Vector3(target.transform.position.x + adjustx, target.transform.position.y + adjusty);
            float wait = _systemVariableMaster.Utility.PointerMoveWait;
            Ease ease = _systemVariableMaster.Utility.PointerMoveEase;
            _dungeonPointerTween = _dungeonPointer.transform.DOLocalMove(pos, wait).SetEase(ease);
            _dungeonPointerTween.Play();
            // The target is stored only after the move has started; until it changes, later calls
            // skip this whole block.
            _prevDungeonPointerTarget = target;
        }
    }

    /// ポインターセット処理　/////////
    public void SetPointerMain(GameObject target, float adjustx = 20, float adjusty = 20, bool fromSelf = false, bool selectSE = false, bool selectVibe = false, bool selfparent = false, float scale = 1.0f)
    {
        UnityEngine.Debug.Log("Util SetPointerMain");
        // A new main pointer goes under the main canvas at the given scale; the scale is applied
        // only here, so a later call with a different scale leaves it unchanged. Without fromSelf
        // it starts at (1500, 900), so its first tween slides in from that point.
        if (_pointerMain == null)
        {
            _pointerMain = Instantiate(_pointerPrefabMain);
            _pointerMain.transform.SetParent(_canvasMain.transform);
            _pointerMain.transform.localScale = new Vector3(scale, scale);
            if (fromSelf)
            {
                _pointerMain.transform.position = target.transform.position;
            }
            else
            {
                _pointerMain.transform.position = new Vector3(1500, 900);
            }
        }
        // selfparent moves the pointer under the target and zeroes its local position on every
        // call. The offsets are applied only in the target-changed branch, so a repeat call with
        // the same target leaves the pointer at the target's origin.
        if (selfparent)
        {
            _pointerMain.transform.SetParent(target.transform);
            _pointerMain.transform.localPosition = Vector3.zero;
        }
        if (_prevPointerTargetMain != target)
        {
            if (selectSE)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, selectVibe);
            }

            if (_pointerMainTween != null) _pointerMainTween.Kill();

            // Under selfparent the offsets are local to the target and are set at once, with no
            // tween.
            if (selfparent)
            {
                _pointerMain.transform.localPosition = new Vector3(adjustx, adjusty);
            }
            else
            {
                Vector3 pos = new Vector3(target.transform.position.x + adjustx, target.transform.position.y + adjusty);
                float wait = _systemVariableMaster.Utility.PointerMoveWait;
                Ease ease = _systemVariableMaster.Utility.PointerMoveEase;

                // fromSelf snaps straight to the goal position instead of animating.
                if (fromSelf)
                {
                    _pointerMain.transform.localPosition = pos;
                }
                else
                {
                    _pointerMainTween = _pointerMain.transform.DOLocalMove(pos, wait).SetEase(ease);
                    _pointerMainTween.Play();
                }
            }
            // Remembering the target is what makes the next call with the same object a no-op.
            _prevPointerTargetMain = target;
        }
    }

    public void AwayPointerMain()
    {
        // Clearing the stored target as well as destroying the object means the next
        // SetPointerMain treats any target as new, so it plays the sound and moves.
        if (_pointerMain != null)
        {
            UnityEngine.Debug.Log("Util AwayPointerMain");
            _prevPointerTargetMain = null;
            Destroy(_pointerMain);
            _pointerMain = null;
        }
    }

    /// ポインターセット処理　/////////
    public void SetPointer(GameObject target, float adjustx = 20, float adjusty = 20, bool fromSelf = false, bool selectSE = false, bool selectVibe = false, bool selfparent = false,bool selfparentAdjustPos = false)
    {
        UnityEngine.Debug.Log("Util SetPointer");
        // This creation step works like SetPointerMain, but the pointer goes under the sub canvas
        // and always at unit scale.
        if (_pointer == null)
        {
            _pointer = Instantiate(_pointerPrefab);
            _pointer.transform.SetParent(_canvasSub.transform);
            _pointer.transform.localScale = new Vector3(1, 1);
            if (fromSelf)
            {
                _pointer.transform.position = target.transform.position;
            }
            else
            {
                _pointer.transform.position = new Vector3(1500, 900);
            }
        }
        if (selfparent)
        {
            _pointer.transform.SetParent(target.transform);
            _pointer.transform.localPosition = Vector3.zero;
        }
        // selfparentAdjustPos moves the pointer under the target and places it at the offsets on
        // every call, before and apart from the target check. If the target is new and selfparent
        // is false, the branch below still snaps or tweens it to the target position plus the
        // offsets.
        if (selfparentAdjustPos)
        {
            _pointer.transform.SetParent(target.transform);
            _pointer.transform.localPosition = new Vector3(adjustx,adjusty);
        }
        if (_prevPointerTarget != target)
        {
            if (selectSE)
            {
                SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.SELECT, selectVibe);
            }
            if (_pointerTween != null) _pointerTween.Kill();

                // This works like the main pointer: under selfparent the offsets are set locally
                // with no tween; otherwise fromSelf snaps and everything else tweens.
                if (selfparent)
                {
                _pointer.transform.localPosition = new Vector3(adjustx, adjusty);
                }
                else
                {
                    Vector3 pos = new Vector3(target.transform.position.x + adjustx, target.transform.position.y + adjusty);
                    float wait = _systemVariableMaster.Utility.PointerMoveWait;
                    Ease ease = _systemVariableMaster.Utility.PointerMoveEase;

                    if (fromSelf)
                    {
                        _pointer.transform.localPosition = pos;
                    }
                    else
                    {
                        _pointerTween = _pointer.transform.DOLocalMove(pos, wait).SetEase(ease);
                        _pointerTween.Play();
                    }
                }
            // This is the same no-op guard for repeated targets as the other pointers use.
            _prevPointerTarget = target;
        }
    }


    public void UtilityInit()
    {
        //初期化
        DelDescriptionBoard();
        // DelDescriptionBoard, AwayPointer and AwayPointerMain each check for null first, so
        // calling this twice does no harm for them.
        AwayPointer();
        AwayDungeonPointer();
        AwayPointerMain();
    }


    public void AwayPointer()
    {
        if (_pointer != null)
        {
            UnityEngine.Debug.Log("Util AwayPointer");
            _prevPointerTarget = null;
            Destroy(_pointer);
            _pointer = null;
        }
    }

    public void PlayVolume(List<COMDATA.VolumeParm> VOLUMEPARMS)
    {
        // The volume list is passed on to GameManager.SetProcessing for the main camera.
        SingletonMonoBehaviour<GameManager>.Ins.SetProcessing(VOLUMEPARMS, GameManager.ECAMERATYPE.EMAINCAMERA, false);
    }

    public void DelDescriptionBoard() //テキストボックスの削除
    {
        UnityEngine.Debug.Log("Call DelDescriptionBoard");
        // The null check lets callers delete the board even when none is shown.
        if (_descriptionBoard != null)
        {
            Destroy(_descriptionBoard);
            _descriptionBoard = null;
        }
    }

    //説明パネルを表示
    public void SetDescriptionBoard(DBOARD.DescriptionBoardViewData viewData, GameObject _parent, Vector3 pos, float scale = 1, bool onmouse = false) //テキストボックスのパーティクル生成と準備
    {
        // Hover calls (onmouse true) skip AwayTips; every other call runs it with 2f before the
        // board is built.
        if (!onmouse)
        {
            AwayTips(2f);
        }


        UnityEngine.Debug.Log("Call SetDescriptionBoard");

        //二重には作らない
        if (_descriptionBoard != null)
        {
            // Any old board is destroyed before the new one is made, so _descriptionBoard never
            // leaves a second live board behind.
            Destroy( _descriptionBoard);
            _descriptionBoard = null;
        }
        // DETAIL boards use _descriptionBoardPrefab; every other board type uses the magic prefab.
        if (viewData.Type != COMDATA.EBOARD.DETAIL)
		{
            _descriptionBoard = Instantiate(_magicDescriptionBoardPrefab);
        }        
        else 
        {
            _descriptionBoard = Instantiate(_descriptionBoardPrefab);
        }
        // Parenting comes before positioning, so pos and scale are local to _parent.
        _descriptionBoard.transform.SetParent(_parent.transform);
        _descriptionBoard.transform.localScale = new Vector3(scale, scale);

        if (viewData.en)
        {            
            // With viewData.en set, the board is raised by 40 local units; for example, pos (0,
            // 100, 0) becomes (0, 140, 0).
            _descriptionBoard.transform.localPosition = new Vector3( pos.x , pos.y + 40 , pos.z );
        }
        else
        {
            _descriptionBoard.transform.localPosition = pos;
        }
        // Init runs after placement and needs a DescriptionBoardManager on the prefab's root.
        _descriptionBoard.GetComponent<DBOARD.DescriptionBoardManager>().Init(viewData);
        
    }

    public void UpdateDescriptionBoardDifficulty( int total, int current, string msg )
    {
        UnityEngine.Debug.Log("Call UpdateDescriptionBoardDifficulty");

        //削除済みなら何もしない
        if ( _descriptionBoard == null )
        {            
            return;
        }
        // The check above returns when no board exists, so calling this after the board is removed
        // is a no-op rather than an error.
        _descriptionBoard.GetComponent<DBOARD.DescriptionBoardManager>().ShowDifficulty(total, current , msg);
    }

    // 実績 取得ポップアップ
    public void AchiveBoardPopUp(ABOARD.AchieveBoardManager_In viewData, float adjusty = 0)
    {
        // Each call makes a new pop-up and no field keeps it, so several can show at once. adjusty
        // shifts it from the configured POS; for example, POS (0, 300) with adjusty -80 gives (0,
        // 220).
        GameObject board = Instantiate(_achieveBoardPrefab);
        board.transform.SetParent(_canvasSub.transform);
        board.transform.localScale = new Vector3(1, 1);
        board.transform.localPosition = new Vector3(_systemVariableMaster.AchieveVarivable.POS.x, _systemVariableMaster.AchieveVarivable.POS.y + adjusty);
        board.GetComponent<ABOARD.AchieveBoardManager>().Init(viewData);
    }

    public void MoveBookPosition(GameObject panelbook, COMDATA.EBOOKPOS moveBookPos)
    {
    }

    public SYS.SystemVariableMaster GetSystemVariable()
    {
        return _systemVariableMaster;

    }

    // 位置初期化
    public void CharaInit(List<CHAR.CharaData> charaDatas)
    {
        //基本　5人前提だが、後退で３人とかもあり得るので　固定でもう一つポジション持っておく途中突入も考えて
        switch (charaDatas.Count)
        {
            // The list count picks the formation. With 1, 2 or 3 characters, each gets SEQ in list
            // order, the matching PT_ slot and that slot's coordinates from
            // PositionManager.GetPOS. Any other count, including 0, leaves the data unchanged.
            case 1:
                charaDatas[0].SEQ = 0;
                charaDatas[0].ePOS = COMDATA.EPOS.PT_ONLY;
                charaDatas[0].Pos = PositionManager.GetPOS(COMDATA.EPOS.PT_ONLY);
                break;
            case 2:
                charaDatas[0].SEQ = 0;
                charaDatas[0].ePOS = COMDATA.EPOS.PT_2_1;
                charaDatas[0].Pos = PositionManager.GetPOS(COMDATA.EPOS.PT_2_1);
                charaDatas[1].SEQ = 1;
                charaDatas[1].ePOS = COMDATA.EPOS.PT_2_2;
                charaDatas[1].Pos = PositionManager.GetPOS(COMDATA.EPOS.PT_2_2);
                break;
            case 3:
                charaDatas[0].SEQ = 0;
                charaDatas[0].ePOS = COMDATA.EPOS.PT_3_1;
                charaDatas[0].Pos = PositionManager.GetPOS(COMDATA.EPOS.PT_3_1);
                charaDatas[1].SEQ = 1;
                charaDatas[1].ePOS = COMDATA.EPOS.PT_3_2;
                charaDatas[1].Pos = PositionManager.GetPOS(COMDATA.EPOS.PT_3_2);
                charaDatas[2].SEQ = 2;
                charaDatas[2].ePOS = COMDATA.EPOS.PT_3_3;
                charaDatas[2].Pos = PositionManager.GetPOS(COMDATA.EPOS.PT_3_3);
                break;
        }
    }


    //選択できるクエストを絞込み　実績で開放など
    public List<QUEST.EQUESTID> GetSelectedQuest(List<QUEST.EQUESTID> eQUESTIDs, SaveData saveData, bool spflg = false, bool allflg = false)
    {
        // Results keep the input order, and each ID is judged on its own, so a duplicate ID in
        // eQUESTIDs can appear twice.
        List<QUEST.EQUESTID> ret = new List<QUEST.EQUESTID>();

        foreach (QUEST.EQUESTID eQUESTID in eQUESTIDs)
        {
            bool top = false;
            // Each quest is looked up by ID in GameManager's quest master.
            QUEST.Quest quest = SingletonMonoBehaviour<GameManager>.Ins.questMaster.Quests.Find(qs => qs.ID == eQUESTID);
            
            //１つ以上存在していないとエラー
            if (quest == null)
            {
                // A missing ID stops the whole scan: the error is logged and the list built so far
                // is returned, so every later ID is dropped even if valid.
                UnityEngine.Debug.LogError("ギルドマスタのクエストIDに設定ミスがあります。有効なクエストIDを指定してください");
                return ret;
            }


            //複数条件　ＡＮＤでの判定　条件が無い場合は常に存在表示
            if (quest.QUESTCONDITIONs.Count == 0)
            {
                // A quest with no conditions is added directly. It skips the hide, reshow and SP
                // checks below, so it appears in both SP and normal lists.
                ret.Add(quest.ID);
            }
            else
            {

                // Conditions are ANDed. Each one overwrites top, and the loop stops at the first
                // false result. An unhandled condition type leaves top as it was, which is false
                // for the first condition.
                foreach (QUEST.QuestCondition condition in quest.QUESTCONDITIONs)
                {


                    switch (condition.eCONDITIONTYPE)
                    {
                        case QUEST.ECONDITIONTYPE.NONE:
                            { top = true; }
                            break;

                        case QUEST.ECONDITIONTYPE.SOLO:
                            // SOLO passes once the record reaches the value; for example, value 3
                            // passes with 3 or more solo successes. MULTI below works the same way
                            // on multiplayer successes.
                            if (condition.value <= saveData.archiverecord.TotalSoloQuestSuccess)
                            {
                                top = true;
                            }
                            else
                            {
                                top = false;
                            }
                            break;

                        case QUEST.ECONDITIONTYPE.MULTI:
                            if (condition.value <= saveData.archiverecord.TotalMultiQuestSuccess)
                            {
                                top = true;
                            }
                            else
                            {
                                top = false;
                            }
                            break;

                        case QUEST.ECONDITIONTYPE.KEYCUT:
                            // KEYCUT passes when the required cut ID is in the cleared-cut list.
                            if (saveData.archiverecord.eCLREARCUTIDs.FindIndex(cq => cq == condition.COMPeCUTID) != -1)
                            { top = true; }
                            else
                            { top = false; }
                            break;

                        case QUEST.ECONDITIONTYPE.KEYQUIEST:
                            // KEYQUIEST passes when the clear records hold an entry for the
                            // required quest.
                            if (saveData.archiverecord.clearInfoDatas.FindIndex(cq => cq.eQUESTID == condition.COMPeQUESTID) != -1)
                            { top = true; }
                            else
                            { top = false; }
                            break;
                    }

                    
                    //表示から消す設定
                    if (quest.HideClear_CUTID != CUT.ECUTID.NONE)
                    {
                        // This runs after every condition, and only when HideClear_CUTID is set.
                        // If that cut is cleared, the quest is hidden and the loop ends. If the
                        // ReShow cut is also cleared, top is forced true, even when the condition
                        // just checked failed.
                        if ( IsCLEARCUT( quest.HideClear_CUTID ) )
                        {
                            //見つかったら非表示に
                            top = false;
                        }

                        //途中でイベント表示させるなら再表示
                        if (quest.ReShowClear_CUTID != CUT.ECUTID.NONE && IsCLEARCUT(quest.ReShowClear_CUTID) )
                        {
                            //見つかったら再表示に
                            top = true;
                        }

                    }                                     

                    //AND演算
                    if (top == false)
                    { 
                        //条件に引っかかったら　判定終わり
                        break;
                    }
                }

                
                //SPクエストの絞込み
                if (allflg == false)
                {
                    // Unless allflg is set, spflg true keeps only SP quests and spflg false keeps
                    // only non-SP quests; for example, spflg false drops an SP quest even after
                    // every condition passed.
                    if (spflg)
                    {
                        if (quest.SPFLG == false)
                        {
                            top = false;
                        }
                    }
                    else
                    {
                        if (quest.SPFLG == true)
                        {
                            top = false;
                        }
                    }
                }

                //条件を通過したら表示
                if (top)
                {
                    ret.Add(quest.ID);
                }
            }


        }
        return ret;
    }// GetSelectedQuest(

    public Sprite GetMagicIcon(MAGIC.Magic magic)
    {
        Sprite ret = null;
        // The icon list is scanned twice, once to count and once to find. When no entry matches
        // magic.TYPE the result is null; with several matches, Find returns the first.
        if(_systemVariableMaster.SystemImage.SystemMagicTypeIcons.Count(type => type.ID == magic.TYPE) > 0)
        {
            ret = _systemVariableMaster.SystemImage.SystemMagicTypeIcons.Find(type => type.ID == magic.TYPE).ICONIMAGE;
        }
        return ret;
    }

    public int GetHealValue( bool FixedFlg , float in_value , int currentvalue, int MaxValue )
    {

        int ReturnValue = 0;

        // The result is the amount that can actually be restored, capped so that currentvalue plus
        // the result stays at or under MaxValue. In fixed mode in_value is truncated to an int;
        // for example, with Max 100 and current 90, an in_value of 20 gives 10 and 5 gives 5.
        if (FixedFlg)
        {
            if( MaxValue < currentvalue + (int)in_value )
            {
                ReturnValue = MaxValue - currentvalue;
            }
            else
            {
                ReturnValue = (int)in_value;
            }
        }
        else
        {
            // Otherwise in_value is a fraction of MaxValue, rounded to the nearest int, with
            // halves going to the even number. For example, with Max 200, 0.25 gives 50; at
            // current 180 this is capped to 20.
            int percenttovalue = Mathf.RoundToInt( MaxValue * in_value); 

            if (MaxValue < percenttovalue + currentvalue)
            {
                ReturnValue = MaxValue - currentvalue;
            }
            else
            {
                ReturnValue = percenttovalue;
            }

        }

        return ReturnValue;

    }

    public GameObject PlayFx( GameObject FxObject, Transform Parent , Vector3? Offset = null)
    {
        //成かったらヌル
        if (FxObject == null)
        {
            UnityEngine.Debug.Log("Fx Object 未設定");
            return null;
        }
        // The effect is instantiated, then parented. Offset is a local position relative to
        // Parent, and it defaults to Parent's origin. The root must have a ParticleSystem, which
        // is started here.
        GameObject Object = Instantiate(FxObject);
        Object.transform.SetParent(Parent);

        if (Offset != null)
        {
            Object.transform.localPosition = (Vector3)Offset;
        }
        else
        {
            Object.transform.localPosition = Vector3.zero;
        }
        
        Object.GetComponent<ParticleSystem>().Play();

        return Object;
    }


    public GameObject CreObj(GameObject Object, Transform Parent, Vector3? Offset = null)
    {
        //成かったらヌル
        if (Object == null)
        {
            UnityEngine.Debug.Log("Object 未設定");
            return null;
        }
        // This works like PlayFx without starting a particle system; a null prefab is logged and
        // null is returned.
        GameObject obj = Instantiate(Object);
        obj.transform.SetParent(Parent);

        if (Offset != null)
        {
            obj.transform.localPosition = (Vector3)Offset;
        }
        else
        {
            obj.transform.localPosition = Vector3.zero;
        }

        return obj;
    }




    /// テキスト取得
    /// 

    public string GetString_U(COMDATA.ESTRINGTABLE eSTRINGTABLE, string Key)
    {
        // The table name is the enum member's name, and the entry key is Key with _UNIT added, so
        // Key "POTION" looks up "POTION_UNIT".
        string Table = eSTRINGTABLE.ToString();
        string Entys = Key + "_UNIT";
        string Str = "";
        // Any exception from the lookup, such as a missing table or entry, is swallowed, and the
        // initial empty value is returned.
        try
        {
            Str = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTableEntry(Table, Entys).Entry.LocalizedValue;
        }
        catch (Exception)
        {
        }
        return Str;
    }
    public string GetString_N(COMDATA.ESTRINGTABLE eSTRINGTABLE, string Key)
    {
        string Table = eSTRINGTABLE.ToString();
        // The _NAME entry for Key is looked up with the same table naming and failure handling as
        // GetString_U.
        string Entys = Key + "_NAME";
        string Str = "";
        try
        {
            Str = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTableEntry(Table, Entys).Entry.LocalizedValue;
        }
        catch (Exception)
        {
        }
        return Str;
    }

    public string GetString_D(COMDATA.ESTRINGTABLE eSTRINGTABLE, string Key)
    {
        string Table = eSTRINGTABLE.ToString();
        // The _DESC entry for Key is looked up with the same table naming and failure handling as
        // GetString_U.
        string Entys = Key + "_DESC";
        string Str = "";
        try
        {
            Str = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTableEntry(Table, Entys).Entry.LocalizedValue;
        }
        catch (Exception)
        {
        }
        return Str;
    }

    public string GetString(COMDATA.ESTRINGTABLE eSTRINGTABLE, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY Key )
    {
        string Table = eSTRINGTABLE.ToString();
        // The entry key is the enum member's name.
        string Entys = Key.ToString();
        string Str = "";
        try
        {
            Str = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTableEntry(Table, Entys).Entry.LocalizedValue;
        }
        catch (Exception)
        {
            Str = "";
        }
        return Str;
    }
    public string GetString(COMDATA.ESTRINGTABLE eSTRINGTABLE, string Key)
    {
        string Table = eSTRINGTABLE.ToString();
        // Key is used as the entry name as given, with no suffix added.
        string Entys = Key;
        string Str = "";
        try
        {
            Str = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTableEntry(Table, Entys).Entry.LocalizedValue;
        }
        catch (Exception)
        {
        }
        return Str;
    }


    //エディタ用　最初のテーブルを日本語として読み込む
    public string GetString_Editor(COMDATA.ESTRINGTABLE eSTRINGTABLE, string Key)
    {
        string Table = eSTRINGTABLE.ToString();
        string Entys = Key;
        string Str = "";

        // When no locale list exists, the method returns before touching the selected locale.
        if(UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales == null)
		{
            return "";
		}

       
        try
        {
            // The app-wide selected locale is switched to the first available one and is not
            // switched back, so later lookups anywhere also use it. An empty locale list throws
            // here and yields the empty result.
            UnityEngine.Localization.Settings.LocalizationSettings.SelectedLocale = UnityEngine.Localization.Settings.LocalizationSettings.AvailableLocales.Locales[0];
         
            Str = UnityEngine.Localization.Settings.LocalizationSettings.StringDatabase.GetTableEntry(Table, Entys).Entry.LocalizedValue;
            
           
        }
        catch (Exception)
        {
        }
        return Str;
    }



    public void DungeonScreenControl(bool Flg, EUIOBJ EUIOBJ = EUIOBJ.NONE )
    {
        UnityEngine.Debug.Log( " ==> Call Util DungeonScreenControl()" + Flg.ToString() );

        //各シーンの表示オブジェクトを参照して操作
        var go = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle();
        // Each screen's CanvasGroup is toggled only when the screen exists and is active. Flg
        // false blocks clicks and interaction; true restores both.
        if (go != null && go.activeSelf)
        {
            go.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
            go.GetComponent<CanvasGroup>().interactable = Flg;
        }

        go = SingletonMonoBehaviour<GameManager>.Ins.GetScreenDungeon();
        if (go != null)
        {
            //こっちの時たまにエラーログが出る、自シーンに借り配置での対応をしてポーズしたタイミングでのキャンバスが無いオブジェクトの召喚
            SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.DungeonScreenControl(Flg);
            if ( go.activeSelf )
            {
                go.GetComponent<CanvasGroup>().interactable = Flg;
                go.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
            }
        }

        go = SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen();
        if (go != null)
        {
            //表示中なら操作を許可 稀にヌル
            if ( go.activeSelf )
            {
                go.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
                go.GetComponent<CanvasGroup>().interactable = Flg;
            }
            //進行用のUIも操作しないように
            var obj = go.GetComponent<CutSceneManager>().GetCutUIObject();
            // The cut-scene UI object is toggled based on its own active state, even when the cut
            // screen itself is inactive. GetCutUIObject must return an object here.
            if ( obj.activeSelf ) 
            { 
                obj.GetComponent<CanvasGroup>().interactable = Flg;
                obj.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
            }
        }

        go = SingletonMonoBehaviour<GameManager>.Ins.GetRewardScreen();
        if (go != null && go.activeSelf)
        {
            go.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
            go.GetComponent<CanvasGroup>().interactable = Flg;
        }

        //各BDUI
        go = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBDUI();
        if ( go != null )
        {
            // Every EUIOBJ value is looked up through BDUIManager. The one passed in as EUIOBJ is
            // left untouched, so one BDUI panel can stay usable while the rest are locked. Changes
            // apply only while the BDUI screen is active.
            foreach (EUIOBJ uiobj in Enum.GetValues(typeof(EUIOBJ)))
            {
                var uigo = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject(uiobj);
                if (uigo != null)
                {
                    if (EUIOBJ != uiobj)
                    {
                        if (go.activeSelf)
                        {
                            uigo.GetComponent<CanvasGroup>().interactable = Flg;
                            uigo.GetComponent<CanvasGroup>().blocksRaycasts = Flg;
                        }
                    }
                }
            }
        }
    }


    //表示中の画面からショートカット先を判定する
    public void DungeonShourtCutControl( int offset = 0 )
    {
        UnityEngine.Debug.Log(" ==> Call DungeonShourtCutControl() offset :" + offset.ToString());

        GameObject go = SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle();

        { 
            // The screens in CURRENT_SCREENs that exist and are active are gathered, in that
            // list's order.
            List<COMDATA.ESCREEN> screens = new List<COMDATA.ESCREEN>();

            foreach (COMDATA.ESCREEN screen in SingletonMonoBehaviour<GameManager>.Ins.CURRENT_SCREENs)
            {
                UnityEngine.Debug.Log("DungeonShourtCutControl SCREEN :" + screen.ToString());

                go = SingletonMonoBehaviour<GameManager>.Ins.GetScreenObject(screen);
                if (go != null)
                {
                    if (go.activeSelf)
                    {
                        screens.Add(screen);
                    }
                }
            }
            // The pick counts back from the end: offset 0 takes the last active screen and 1 the
            // one before it. For example, with [DUGEON, BATTLE, CUT] and offset 1, BATTLE is
            // chosen. At least offset+1 active screens are needed; screen types not listed do
            // nothing.
            switch ( screens[screens.Count - ( 1 + offset )] ) 
            {
                case COMDATA.ESCREEN.DUGEON:
                    // The dungeon shortcut runs first, and then dungeon input is switched back on.
                    SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.DungeonShortCut();
                    SingletonMonoBehaviour<DUNGEON.DungeonManager>.Ins.DungeonScreenControl(true);
                    break;
                case COMDATA.ESCREEN.BATTLE:
                    SingletonMonoBehaviour<BattleManager>.Ins.BattleShortCut();
                    break;
                case COMDATA.ESCREEN.CUT:
                    go = SingletonMonoBehaviour<GameManager>.Ins.GetCutScreen();
                    // The cut, reward and result cases act only when their screen object is
                    // active, and their getters must return an object.
                    if (go.activeSelf)
                    {
                        go.GetComponent<CutSceneManager>().CutSceneShortCut();
                    }
                    break;
                case COMDATA.ESCREEN.REWARD:
                    go = SingletonMonoBehaviour<GameManager>.Ins.GetRewardScreen();
                    if (go.activeSelf)
                    {
                        go.GetComponent<RewardManager>().RewardScreenControl(true);
                    }
                    break;

                case COMDATA.ESCREEN.RESULT:
                    go = SingletonMonoBehaviour<GameManager>.Ins.GetResultScreen();
                    if (go.activeSelf)
                    {
                        go.GetComponent<BookShelfManager>().BookShelfScreenControl(true);
                    }
                    break;

            }
        }
    }



    public void BackUpEventSystem()
    {
        // The current selection is saved; call this before the selection changes so that
        // RestorationEventSystem can reselect it.
        _backUpEventSystem = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
    }
    public void RestorationEventSystem()
    {        
        // The last saved object is reselected, and a null saved value clears the selection. The
        // saved value stays until the next backup.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(_backUpEventSystem);
    }
    public GameObject GetBackUpEventSystem()
    {        
        return _backUpEventSystem;
    }

}
