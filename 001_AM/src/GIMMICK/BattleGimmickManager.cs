/*
 * Runs battle gimmicks. A gimmick is a condition carried by an enemy buff of type SP_ATTACK_CHARGE
 * or SP_COUNTERATTACK, and its battleGimmick builds up a TMP_VALUE counter during the fight. The
 * GimmickCount overloads add player actions to that counter. A gimmick counts as met when VALUE
 * plus the UtilityManager offset for size L is at or below TMP_VALUE. CheckGimmick turns the
 * counter state, or a finish flag that GimmickTurnCount sets when the buff's turn count reaches
 * zero, into an OK or NG result and removes the buff; SetGimmick then turns that result into the
 * forced magic named in the GimmickMaster entry. BattleGimmickAction applies the cancel or counter
 * effect for a met gimmick and completes a UniTaskCompletionSource on every exit, while the other
 * methods show the gimmick board and pick omen or fire animations.
 */
using System.Collections;
using System.Collections.Generic;
using AM;
using BU;
using COMDATA;
using Cysharp.Threading.Tasks;
using MAGIC;
using UnityEngine;

namespace GIMMICK
{
    /// <summary>
    /// Scene singleton reached through Ins. Apart from the board prefab it holds no gimmick state
    /// of its own; it reads and writes the state kept on each CharaData and its BuffDEBuffs
    /// entries.
    /// </summary>
    public class BattleGimmickManager : SingletonMonoBehaviour<BattleGimmickManager>
    {
        /// <summary>
        /// Board prefab that is cloned for each popup. It must carry a GBOARD.GimmickBoardManager
        /// component, because GimmickBoardPopUp calls Init on it without checking.
        /// </summary>
        [SerializeField]
        GameObject _gimmickBoardPrefab;
        /// <summary>
        /// Packs a title and an optional name into view data and shows a single board with them.
        /// </summary>
        public void GimmickTextPop(string title,string name="")
        {
            Debug.Log("=>Call GimmickTextPop title "+title+" name "+name);
            
            GBOARD.GimmickBoardManager_In viewData = new GBOARD.GimmickBoardManager_In();
            viewData.Title = title;
            viewData.Name = name;
            GimmickBoardPopUp(viewData);
        }
        public void GimmickBoardPopUp(GBOARD.GimmickBoardManager_In viewData)
        {
            Debug.Log("=>Call GimmickBoardPopUp "+viewData.Name);
            
            // Every call creates a new board, and nothing in this class destroys or reuses earlier
            // boards.
            GameObject _border = Instantiate(_gimmickBoardPrefab);
            // The board is parented under this manager before scale and localPosition are set, so
            // both values are relative to the manager's transform and override the world position
            // that SetParent keeps.
            _border.transform.SetParent(gameObject.transform);
            _border.transform.localScale = new Vector3(1, 1);
            // The position comes from the battle screen settings in the system variable master, so
            // every board appears at the same spot.
            _border.transform.localPosition = GameManager.Ins.systemVariableMaster.ScreenBattle.gimmickVarivable.POS;

            _border.GetComponent<GBOARD.GimmickBoardManager>().Init(viewData);
        }

        /// <summary>
        /// Only MAIN_MAGICKIND is compared; the result is true just for the GIMMICK kind.
        /// </summary>
        public bool CheckGimmickMagic(Magic magic)
        {
            if (magic.MAIN_MAGICKIND == EMAGICKIND.GIMMICK)
            {
                return true;
            }
            return false;
        }

        #region UI表示用
        /// <summary>
        /// Reports whether a living character carries any buff of a gimmick value type, whether or
        /// not the gimmick is met.
        /// </summary>
        public bool CheckBattleGimmick(CHAR.CharaData charaData)
        {
            Debug.Log("=> CheckBattleGimmick()");
            // A dead character never reports a gimmick, even if gimmick buffs remain on it.
            if(charaData.DeathFlg)
            {
                return false;
            }
            foreach(BUFFDEBUFF buff in charaData.BuffDEBuffs)
            {
                EVALUTYPE_BUFFDEBUFF eVALUTYPE = buff.vALUTYPE;
                // The counter is not checked here, so a gimmick that was just applied already
                // makes this return true.
                if (eVALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE || eVALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns true when a living character has at least one gimmick buff whose requirement is
        /// met.
        /// </summary>
        public bool CheckBattleGimmickSuccess(CHAR.CharaData charaData)
        {
            Debug.Log("=> CheckBattleGimmickSuccess()");
            if (charaData.DeathFlg)
            {
                return false;
            }
            foreach (BUFFDEBUFF buff in charaData.BuffDEBuffs)
            {
                // A buff with no battleGimmick, or one whose ID is NONE, is ignored whatever its
                // value type.
                if (buff.battleGimmick != null && buff.battleGimmick.eGIMICKID != EGIMICKID.NONE)
                {
                    // This requirement test is shared with the other methods. With VALUE 5 and an
                    // offset of 2, the counter must reach 7: TMP_VALUE 6 fails, and 7 or more
                    // passes.
                    if(buff.battleGimmick.VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.GetDiffGimmikValue(buff.battleGimmick, ENEMY.ESIZE.L) <= buff.battleGimmick.TMP_VALUE)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Runs the same scan as CheckBattleGimmickSuccess but returns the first met gimmick buff
        /// with its owner and ID. It returns null when the character is dead or nothing is met.
        /// </summary>
        public GimmickTempData GetBattleGimmickCheck(CHAR.CharaData targetCharaData)
        {
            Debug.Log("=> GetBattleGimmickCheck()");
            GimmickTempData ret = new GimmickTempData();
            if (targetCharaData.DeathFlg)
            {
                return null;
            }
            int i = 0;
            foreach (BUFFDEBUFF buff in targetCharaData.BuffDEBuffs)
            {
                if(buff.battleGimmick == null)
                {
                    i++;
                    continue;
                }
                if(buff.battleGimmick.eGIMICKID == EGIMICKID.NONE)
                {
                    i++;
                    continue;
                }
                // Buffs are checked in list order, so when several gimmicks are met only the
                // earliest one is returned.
                if (buff.battleGimmick.VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.GetDiffGimmikValue(buff.battleGimmick, ENEMY.ESIZE.L) <= buff.battleGimmick.TMP_VALUE)
                {
                    ret.uFFDEBUFF = buff;
                    ret.eGIMICKID = buff.battleGimmick.eGIMICKID;
                    // CharaData is the argument object itself, so callers can use either reference
                    // for the same character.
                    ret.CharaData = targetCharaData;
                    return ret;
                }
                i++;
            }
            return null;
        }
        /// <summary>
        /// Refreshes the gimmick animation on every enemy. An enemy already flagged as firing plays
        /// the fire animation; otherwise an omen animation plays for each unmet gimmick buff.
        /// </summary>
        public void SetBattleGimmickEffect()
        {
            Debug.Log("=> SetBattleGimmickEffect()");
            
            foreach (GameObject obj in BattleManager.Ins.BCHARENEMYs)
            {
                CHAR.CharaData charaData = GetBattleActionManager(obj).charaData;
                if (charaData.DeathFlg)
                {
                    continue;
                }
                // The fire flag takes priority and skips the buff scan, so a firing enemy never
                // shows an omen as well.
                if (charaData.GimmikFireFLG)
                {
                    GetBattleActionManager(obj).PlayGimmickFire();
                    continue;
                }
                int i = 0;
                foreach (BUFFDEBUFF buff in charaData.BuffDEBuffs)
                {
                    if (buff.battleGimmick == null)
                    {
                        i++;
                        continue;
                    }
                    if (buff.battleGimmick.eGIMICKID == EGIMICKID.NONE)
                    {
                        i++;
                        continue;
                    }
                    // This is the inverse of the shared test, so an omen plays only while the
                    // requirement is still short. With two unmet gimmick buffs, PlayGimmickOmen is
                    // called twice.
                    if (buff.battleGimmick.VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.GetDiffGimmikValue(buff.battleGimmick, ENEMY.ESIZE.L) > buff.battleGimmick.TMP_VALUE)
                    {
                        GetBattleActionManager(obj).PlayGimmickOmen();
                    }
                    i++;
                }
            }
        }
        /// <summary>
        /// Coroutine that resolves the first met gimmick on a character. It completes uniTask on
        /// every exit, so an awaiting caller resumes whether or not an effect ran.
        /// </summary>
        public IEnumerator BattleGimmickAction(CHAR.CharaData charaData,UniTaskCompletionSource uniTask)
        {
            Debug.Log("=> BattleGimmickAction()");
            GimmickTempData data = GetBattleGimmickCheck(charaData);
            if (data == null)
            {
                GimmickEnd(uniTask);
                yield break;
            }
            // GIMMICK_FX marks a buff whose effect has already run, so a met gimmick does not fire
            // its effect again on later calls.
            if (data.uFFDEBUFF.GIMMICK_FX)
            {
                GimmickEnd(uniTask);
                yield break;
            }

            // Looks up the gimmick definition by ID in the master. If no entry matches, both
            // effect branches are skipped, but the task is still completed below.
            Gimmick gimmick = GameManager.Ins.gimmickMaster.GIMICKS.Find((Gimmick gi) =>
            {
                return gi.ID == data.eGIMICKID;
            });
            // Enemy objects are indexed by the character's SEQ, so SEQ must equal the enemy's
            // position in BCHARENEMYs.
            GameObject CharaData_GameObj = BattleManager.Ins.BCHARENEMYs[data.CharaData.SEQ];
            if (gimmick != null)
            {
                switch (data.uFFDEBUFF.vALUTYPE)
                {
                    // A met charge gimmick cancels the special attack the enemy was charging.
                    case EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE:
                        CharaData_GameObj.GetComponent<BattleActionManager>().PlayGimmickCancle();
                        // The half-second pause lets the cancel animation start before the debuff
                        // and the list changes are applied.
                        yield return new WaitForSeconds(0.5f);


                        // BD_NONE means the definition has no success debuff; in that case the
                        // levitation removal below is skipped too.
                        if (gimmick.OK_bUFFDEBUFFID != EBUFFDEBUFFID.BD_NONE)
                        {
                            BuffDebuffIndividualData buffDebuff = new BuffDebuffIndividualData();
                            buffDebuff.EBUFFDEBUFFID = gimmick.OK_bUFFDEBUFFID;
                            // The debuff lasts one turn longer than the gimmick buff had left: a
                            // buff with TURN 2 gives a debuff with TURN 3.
                            buffDebuff.TURN = 1 + data.uFFDEBUFF.TURN;
                            CharaData_GameObj.GetComponent<BattleActionManager>().SetBuffDebuff(buffDebuff, CharaData_GameObj);
                            // Levitation is checked after the debuff has been applied. If any is
                            // present, a text popup starts and every levitation buff is removed
                            // from the list.
                            if (CharaData_GameObj.GetComponent<BattleActionManager>().charaData.BuffDEBuffs.FindIndex( (BUFFDEBUFF b) => { return b.vALUTYPE == EVALUTYPE_BUFFDEBUFF.LEVITATION; }) != -1)
                            {
                                string removeLevitationText = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REMOVE_LEVITATION.ToString());
                                // The popup runs as its own coroutine and is not awaited, so the
                                // levitation removal on the next line happens at once.
                                StartCoroutine(GetBattleActionManager(CharaData_GameObj).PopOther_wait(COMDATA.ECHARATYPE.ENEMY, CharaData_GameObj.GetComponent<BattleActionManager>().charaData.SEQ, removeLevitationText, EMAGICKIND.NONE, 0f, 20f, 26f, null, default(Vector3?), default(Vector3?), false, EBUFFCATEGORY.BUFF));
                                CharaData_GameObj.GetComponent<BattleActionManager>().charaData.BuffDEBuffs.RemoveAll((BUFFDEBUFF r) => { return r.vALUTYPE == EVALUTYPE_BUFFDEBUFF.LEVITATION; });
                            }
                        }
                        // Clearing the enemy's magic IDs and its queued action sequence drops the
                        // charged attack. The enemy group list must contain a group with this SEQ
                        // for the chained call to work.
                        data.CharaData.enemyData.eMAGICIDs.Clear();
                        BattleManager.Ins.GetEnemyDatas().Find((EnemyDataGroup ed) =>
                        {
                            return ed.charaData.SEQ == data.CharaData.SEQ;
                        }).NextCoSEQ.ASEQ.Clear();
                        data.uFFDEBUFF.GIMMICK_FX = true;

                        // Removing the gimmick buff by ID means later CheckGimmick or GimmickCount
                        // calls no longer see it. UpdateEnemyBuffDebuff then gets the argument's
                        // SEQ, which belongs to the same character as data.CharaData.
                        CharaData_GameObj.GetComponent<BattleActionManager>().charaData.BuffDEBuffs.RemoveAll((BUFFDEBUFF at) => { return at.ID == data.uFFDEBUFF.ID; });
                        BattleManager.Ins.UpdateEnemyBuffDebuff(charaData.SEQ);
                        break;
                    // A met counter gimmick starts the fire animation and gives the character a
                    // new BattleGimmickCondition that holds only the gimmick ID. The buff stays in
                    // the list, and GIMMICK_FX keeps this branch from running again.
                    case EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK:
                        CharaData_GameObj.GetComponent<BattleActionManager>().PlayGimmickFire();
                        BattleGimmickCondition bGC = new BattleGimmickCondition();
                        bGC.eGIMICKID = data.uFFDEBUFF.battleGimmick.eGIMICKID;
                        data.CharaData.battleGimmick = bGC;
                        data.uFFDEBUFF.GIMMICK_FX = true;
                        break;
                }
            }
            GimmickEnd(uniTask);
        }
        /// <summary>
        /// Null is allowed, and TrySetResult does nothing when the task has already been completed.
        /// </summary>
        public void GimmickEnd(UniTaskCompletionSource uniTask)
        {
            //対象ギミック行動終了通知
            if (uniTask != null) uniTask.TrySetResult();
        }
        /// <summary>
        /// Adds one player action to the gimmick counters on a single target. Only buffs whose
        /// cancel type equals eSPATTACK change, and for the ELEMENT type eELEMENT is compared with
        /// the gimmick's element list. Unlike the other overload, this one does not skip dead
        /// targets.
        /// </summary>
        public void GimmickCount(ESPATTACK_CANCELE_TYPE eSPATTACK, int value,CHAR.CharaData targetCharaData,EELEMENT eELEMENT = EELEMENT.NONE)
        {
            Debug.Log("=> GimmickCount() "+eSPATTACK+" value "+value);
            foreach (BUFFDEBUFF buff in targetCharaData.BuffDEBuffs)
            {
                if (buff.battleGimmick == null)
                {
                    continue;
                }
                if (eSPATTACK == buff.battleGimmick.eSPATTACK_CANCELE_TYPE)
                {
                    switch (buff.battleGimmick.eSPATTACK_CANCELE_TYPE)
                    {
                        // The maximum types keep the largest value seen instead of a sum:
                        // TMP_VALUE 3 with value 5 becomes 5, while value 2 leaves it at 3.
                        case ESPATTACK_CANCELE_TYPE.MAX_MP_COST:
                        case ESPATTACK_CANCELE_TYPE.MAX_CARD_DAMAGE:
                            if (buff.battleGimmick.TMP_VALUE >= value)
                            {
                                continue;
                            }
                            buff.battleGimmick.TMP_VALUE = value;
                            continue;
                        // The cumulative types add each value: two actions of 4 on a TMP_VALUE of
                        // 0 give 8.
                        case ESPATTACK_CANCELE_TYPE.DAMAGE:
                        case ESPATTACK_CANCELE_TYPE.MAGIC_CHAIN:
                        case ESPATTACK_CANCELE_TYPE.HIT_NUM:
                        case ESPATTACK_CANCELE_TYPE.CARD_NUM:
                            buff.battleGimmick.TMP_VALUE += value;
                            continue;
                        case ESPATTACK_CANCELE_TYPE.ELEMENT:

                            // Works on a new copy of the element list, so the replacement below
                            // changes only this call's list and never the gimmick's own eELEMENTs.
                            List<EELEMENT> eELEMENTs = new List<EELEMENT>();
                            foreach (EELEMENT e in buff.battleGimmick.eELEMENTs)
                            {
                                eELEMENTs.Add(e);
                            }

                            // For a charge gimmick with required elements, the list is adjusted so
                            // the party can meet it. If no party member's element is in the list,
                            // the first required element is swapped for a party member's element.
                            if (buff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE && eELEMENTs.Count > 0)
                            {
                                bool root_f = false;
                                // First pass: root_f becomes true as soon as any party member in
                                // BCHARs has its element in the list. Members whose ID is not in
                                // the switch never count.
                                foreach (GameObject CharaData_GameObj in BattleManager.Ins.BCHARs)
                                {
                                    //味方のどちらか一名がいれば ifの中身を実行しない
                                    if (root_f)
                                    {
                                        break;
                                    }
                                    // Each case pairs one character ID with one element. The same
                                    // pairing is repeated in the second pass, so any change has to
                                    // be made in both switches.
                                    switch (CharaData_GameObj.GetComponent<BattleActionManager>().charaData.PlayerData.eCHARAID)
                                    {
                                        case CHAR.ECHARAID.CH_Natsu:

                                            if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.DRAGON_FIRE; }) != -1)
                                            {
                                                root_f = true;
                                            }
                                            break;
                                        case CHAR.ECHARAID.CH_Gray:
                                            if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.ICEMAKE; }) != -1)
                                            {
                                                root_f = true;
                                            }
                                            break;
                                        case CHAR.ECHARAID.CH_Erza:

                                            if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.THENIGHT; }) != -1)
                                            {
                                                root_f = true;
                                            }
                                            break;
                                        case CHAR.ECHARAID.CH_Wendy:
                                            if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.DRAGON_ARK; }) != -1)
                                            {
                                                root_f = true;
                                            }
                                            break;
                                        case CHAR.ECHARAID.CH_Lucy:

                                            if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.STAR; }) != -1)
                                            {
                                                root_f = true;
                                            }
                                            break;
                                        case CHAR.ECHARAID.CH_Gajil:

                                            if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.DRAGON_IRON; }) != -1)
                                            {
                                                root_f = true;
                                            }
                                            break;
                                        case CHAR.ECHARAID.CH_Jubia:

                                            if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.WATER; }) != -1)
                                            {
                                                root_f = true;
                                            }
                                            break;
                                        case CHAR.ECHARAID.CH_Mirajane:

                                            if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.TAKEOVER; }) != -1)
                                            {
                                                root_f = true;
                                            }
                                            break;
                                        case CHAR.ECHARAID.CH_Laxus:

                                            if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.DRAGON_THUNDER; }) != -1)
                                            {
                                                root_f = true;
                                            }
                                            break;
                                        case CHAR.ECHARAID.CH_Gildarts:

                                            if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.CRUSH; }) != -1)
                                            {
                                                root_f = true;
                                            }
                                            break;
                                    }
                                }
                                // Second pass, run only when nobody matched: the first party
                                // member with an ID in the switch puts their own element in slot
                                // 0, and then the loop stops. For example, list {WATER, STAR} with
                                // a first listed member mapped to ICEMAKE becomes {ICEMAKE, STAR}.
                                if (!root_f)
                                {
                                    foreach (GameObject CharaData_GameObj in BattleManager.Ins.BCHARs)
                                    {
                                        //味方のどちらか一名がいれば ifの中身を実行しない
                                        if (root_f)
                                        {
                                            break;
                                        }
                                        //第二陣営を代理で属性変更させる
                                        switch (CharaData_GameObj.GetComponent<BattleActionManager>().charaData.PlayerData.eCHARAID)
                                        {
                                            case CHAR.ECHARAID.CH_Natsu:

                                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.DRAGON_FIRE; }) == -1)
                                                {
                                                    eELEMENTs[0] = EELEMENT.DRAGON_FIRE;
                                                    Debug.Log("カウントエレメントアジャスト 火に置き換えられました");
                                                    root_f = true;
                                                }
                                                break;
                                            case CHAR.ECHARAID.CH_Gray:
                                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.ICEMAKE; }) == -1)
                                                {
                                                    eELEMENTs[0] = EELEMENT.ICEMAKE;
                                                    Debug.Log("カウントエレメントアジャスト 氷に置き換えられました");
                                                    root_f = true;
                                                }
                                                break;
                                            case CHAR.ECHARAID.CH_Erza:

                                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.THENIGHT; }) == -1)
                                                {
                                                    eELEMENTs[0] = EELEMENT.THENIGHT;
                                                    Debug.Log("カウントエレメントアジャスト 剣に置き換えられました");
                                                    root_f = true;
                                                }
                                                break;
                                            case CHAR.ECHARAID.CH_Wendy:
                                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.DRAGON_ARK; }) == -1)
                                                {
                                                    eELEMENTs[0] = EELEMENT.DRAGON_ARK;
                                                    Debug.Log("カウントエレメントアジャスト 天に置き換えられました");
                                                    root_f = true;
                                                }
                                                break;
                                            case CHAR.ECHARAID.CH_Lucy:

                                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.STAR; }) == -1)
                                                {
                                                    eELEMENTs[0] = EELEMENT.STAR;
                                                    Debug.Log("カウントエレメントアジャスト 星に置き換えられました");
                                                    root_f = true;
                                                }
                                                break;
                                            case CHAR.ECHARAID.CH_Gajil:

                                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.DRAGON_IRON; }) == -1)
                                                {
                                                    eELEMENTs[0] = EELEMENT.DRAGON_IRON;
                                                    Debug.Log("カウントエレメントアジャスト 鉄に置き換えられました");
                                                    root_f = true;
                                                }
                                                break;
                                            case CHAR.ECHARAID.CH_Jubia:

                                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.WATER; }) == -1)
                                                {
                                                    eELEMENTs[0] = EELEMENT.WATER;
                                                    Debug.Log("カウントエレメントアジャスト 水に置き換えられました");
                                                    root_f = true;
                                                }
                                                break;
                                            case CHAR.ECHARAID.CH_Mirajane:

                                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.TAKEOVER; }) == -1)
                                                {
                                                    eELEMENTs[0] = EELEMENT.TAKEOVER;
                                                    Debug.Log("カウントエレメントアジャスト 魔に置き換えられました");
                                                    root_f = true;
                                                }
                                                break;
                                            case CHAR.ECHARAID.CH_Laxus:

                                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.DRAGON_THUNDER; }) == -1)
                                                {
                                                    eELEMENTs[0] = EELEMENT.DRAGON_THUNDER;
                                                    Debug.Log("カウントエレメントアジャスト 雷に置き換えられました");
                                                    root_f = true;
                                                }
                                                break;
                                            case CHAR.ECHARAID.CH_Gildarts:

                                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == EELEMENT.CRUSH; }) == -1)
                                                {
                                                    eELEMENTs[0] = EELEMENT.CRUSH;
                                                    Debug.Log("カウントエレメントアジャスト 超に置き換えられました");
                                                    root_f = true;
                                                }
                                                break;
                                        }

                                    }
                                }
                                else
                                {
                                    Debug.Log("カウントエレメントアジャスト パーティに誰かいる場合は置き換えない");
                                }
                                
                            }


                            // The counting direction depends on the buff type. A counter gimmick
                            // counts actions whose element is not in the list, and any other type
                            // counts actions whose element is in it. With list {STAR}, a WATER
                            // action adds value for SP_COUNTERATTACK and nothing for
                            // SP_ATTACK_CHARGE.
                            if (buff.vALUTYPE == EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK)
                            {
                                if (eELEMENTs.FindIndex((EELEMENT el) => { return el == eELEMENT; }) == -1)
                                {
                                    buff.battleGimmick.TMP_VALUE += value;
                                }
                            }
                            else if (eELEMENTs.FindIndex( (EELEMENT el) => { return el == eELEMENT; }) != -1)
                            {
                                buff.battleGimmick.TMP_VALUE += value;
                            }
                            continue;
                        // Cancel types not listed above leave the counter unchanged.
                        default:
                            continue;
                    }
                }
            }
        }
        /// <summary>
        /// Applies one action to every living enemy, but handles only MAX_MP_COST, MAGIC_CHAIN and
        /// CARD_NUM; DAMAGE, HIT_NUM, ELEMENT and the other types are counted only by the targeted
        /// overload.
        /// </summary>
        public void GimmickCount(ESPATTACK_CANCELE_TYPE eSPATTACK, int value)
        {
            Debug.Log("=> GimmickCount()");
            foreach (GameObject obj in BattleManager.Ins.BCHARENEMYs)
            {
                CHAR.CharaData charaData = GetBattleActionManager(obj).charaData;
                if (charaData.DeathFlg)
                {
                    continue;
                }
                foreach (BUFFDEBUFF buff in charaData.BuffDEBuffs)
                {
                    if (buff.battleGimmick == null)
                    {
                        continue;
                    }
                    if (eSPATTACK == buff.battleGimmick.eSPATTACK_CANCELE_TYPE)
                    {
                        switch (buff.battleGimmick.eSPATTACK_CANCELE_TYPE)
                        {
                            // Uses the same maximum rule as the targeted overload, but
                            // MAX_CARD_DAMAGE is not handled here.
                            case ESPATTACK_CANCELE_TYPE.MAX_MP_COST:
                                if (buff.battleGimmick.TMP_VALUE >= value)
                                {
                                    continue;
                                }
                                buff.battleGimmick.TMP_VALUE = value;
                                continue;
                            case ESPATTACK_CANCELE_TYPE.MAGIC_CHAIN:
                            case ESPATTACK_CANCELE_TYPE.CARD_NUM:
                                buff.battleGimmick.TMP_VALUE += value;
                                continue;
                            default:
                                continue;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns null for a null object; the callers in this class use the result without a null
        /// check.
        /// </summary>
        private BattleActionManager GetBattleActionManager(GameObject obj)
        {
            
            return obj?.GetComponent<BattleActionManager>();
        }
        /// <summary>
        /// ギミックによる　強制行動(SP攻撃)を発動するかチェックする
        /// </summary>
        public EBATTLE_GIMMICK_C CheckGimmick(CHAR.CharaData charaData)
        {
            Debug.Log("=> CheckGimmick()");
            // The result starts as NONE, and that value leaves the buff list untouched.
            EBATTLE_GIMMICK_C eBATTLE_GIMMICK_C = EBATTLE_GIMMICK_C.NONE;
            int delIndex = -1;
            // Every buff is checked, and a later decisive buff overwrites both the result and
            // delIndex. So with several gimmick buffs, only the last decisive one is reported and
            // removed.
            foreach(BUFFDEBUFF buff in charaData.BuffDEBuffs)
            {
                switch (buff.vALUTYPE)
                {
                    case EVALUTYPE_BUFFDEBUFF.SP_ATTACK_CHARGE:
                        // When a charge gimmick is met, the result is OK and the gimmick is copied
                        // onto the character so SetGimmick can find its definition. For example,
                        // VALUE 5, offset 0 and TMP_VALUE 5 give GIMMICK_OK.
                        if (buff.battleGimmick.VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.GetDiffGimmikValue(buff.battleGimmick, ENEMY.ESIZE.L) <= buff.battleGimmick.TMP_VALUE)
                        {
                            Debug.Log("=> CheckGimmick() SP_ATTACK_CHARGE GIMMICK_OK");
                            charaData.battleGimmick = buff.battleGimmick;
                            eBATTLE_GIMMICK_C = EBATTLE_GIMMICK_C.GIMMICK_OK;

                            delIndex = charaData.BuffDEBuffs.FindIndex((BUFFDEBUFF bf) => { return bf.ID == buff.ID; });
                        }
                        else if (charaData.battleGimmick != null && charaData.battleGimmick.eGIMICKID != EGIMICKID.NONE)
                        {
                            Debug.Log("=> CheckGimmick() SP_ATTACK_CHARGE GIMMICK_NG");
                            //すでにギミック達成済だが、値が足りなくなってる
                            eBATTLE_GIMMICK_C = EBATTLE_GIMMICK_C.GIMMICK_NG;
                            delIndex = charaData.BuffDEBuffs.FindIndex((BUFFDEBUFF bf) => { return bf.ID == buff.ID; });
                        }
                        break;
                    // For a counter gimmick the meaning flips. A met requirement gives NG, while
                    // an unmet one gives OK only after GimmickTurnCount has set GimickFinish; that
                    // OK case also plays the end animation.
                    case EVALUTYPE_BUFFDEBUFF.SP_COUNTERATTACK:
                        if (buff.battleGimmick.VALUE + SingletonMonoBehaviour<UtilityManager>.Ins.GetDiffGimmikValue(buff.battleGimmick, ENEMY.ESIZE.L) <= buff.battleGimmick.TMP_VALUE)
                        {
                            Debug.Log("=> CheckGimmick() SP_COUNTERATTACK GIMMICK_NG");
                            charaData.battleGimmick = buff.battleGimmick;
                            eBATTLE_GIMMICK_C = EBATTLE_GIMMICK_C.GIMMICK_NG;

                            delIndex = charaData.BuffDEBuffs.FindIndex((BUFFDEBUFF bf) => { return bf.ID == buff.ID; });
                        }
                        else if (buff.GimickFinish)
                        {
                            Debug.Log("=> CheckGimmick() SP_COUNTERATTACK GIMMICK_OK");
                            eBATTLE_GIMMICK_C = EBATTLE_GIMMICK_C.GIMMICK_OK;
                            delIndex = charaData.BuffDEBuffs.FindIndex((BUFFDEBUFF bf) => { return bf.ID == buff.ID; });

                            GameObject go = BattleManager.Ins.GetBCHARENEMY(charaData.SEQ);
                            GetBattleActionManager(go).PlayGimmickEnd();

                        }
                        break;
                }
            }
            // Removal waits until the foreach has finished, because changing a List while
            // enumerating it makes the enumerator throw InvalidOperationException.
            if(eBATTLE_GIMMICK_C != EBATTLE_GIMMICK_C.NONE)
            {
                charaData.BuffDEBuffs.RemoveAt(delIndex);
            }

            return eBATTLE_GIMMICK_C;
        }
        /// <summary>
        /// Builds the forced action list: one SelectMagic flagged GimmickFLG with the OK_ACTION or
        /// NG_ACTION magic. The list is empty when the character holds no gimmick, when the result
        /// is NONE, or when the action ID is missing from the magic master.
        /// </summary>
        public List<SelectMagic> SetGimmick(CHAR.CharaData charaData, EBATTLE_GIMMICK_C eBATTLE_GIMMICK_C)
        {
            Debug.Log("=> SetGimmick()");
            List<SelectMagic> selectMagics = new List<SelectMagic>();
            if (charaData.battleGimmick != null)
            {
                SelectMagic selectMagic = new SelectMagic();
                // The definition is found through the gimmick ID that CheckGimmick,
                // GimmickTurnCount or BattleGimmickAction stored on the character.
                Gimmick gimmick_m = GameManager.Ins.gimmickMaster.GIMICKS.Find((Gimmick gm) => { return gm.ID == charaData.battleGimmick.eGIMICKID; });
                Magic magic = null;
                selectMagic.GimmickFLG = true;
                switch (eBATTLE_GIMMICK_C)
                {
                    case EBATTLE_GIMMICK_C.GIMMICK_OK:
                        magic = GameManager.Ins.magicMaster.MAGICs.Find((Magic m) => { return m.ID == gimmick_m.OK_ACTION; });
                        if (magic != null)
                        {
                            selectMagic.magic = magic;
                            selectMagics.Add(selectMagic);
                        }
                        break;
                    case EBATTLE_GIMMICK_C.GIMMICK_NG:
                        // An NG result also starts the fire animation on the enemy at index SEQ
                        // before the magic lookup.
                        BattleManager.Ins.BCHARENEMYs[charaData.SEQ].GetComponent<BattleActionManager>().PlayGimmickFire();
                        magic = GameManager.Ins.magicMaster.MAGICs.Find((Magic m) => { return m.ID == gimmick_m.NG_ACTION; });
                        if (magic != null)
                        {
                            selectMagic.magic = magic;
                            selectMagics.Add(selectMagic);
                        }
                        break;
                }
            }
            return selectMagics;
        }
        /// <summary>
        /// ギミックによるターン経過処理
        /// </summary>
        public void GimmickTurnCount(BUFFDEBUFF bUFFDEBUFF,CHAR.CharaData charaData)
        {
            Debug.Log("=> GimmickTurnCount()");
            if (bUFFDEBUFF.battleGimmick == null)
            {
                return;
            }
            Debug.Log("=> GimmickTurnCount() bUFFDEBUFF " + bUFFDEBUFF + " battleGimmick "+ bUFFDEBUFF.battleGimmick.eGIMICKID);
            // Runs only when the buff's TURN is exactly 0 and it holds a real gimmick. The buff
            // stays in the list for CheckGimmick, which reports OK for a counter gimmick through
            // GimickFinish and then removes it.
            if (bUFFDEBUFF.TURN == 0 && bUFFDEBUFF.battleGimmick.eGIMICKID != EGIMICKID.NONE)
            {
                Debug.Log("=> GimmickTurnCount()  eGIMICKID " + bUFFDEBUFF.battleGimmick.eGIMICKID);
                // Storing the gimmick on the character lets SetGimmick find its definition later.
                charaData.battleGimmick = bUFFDEBUFF.battleGimmick;
                //TURNに反応したら終わり
                bUFFDEBUFF.GimickFinish = true;
                //Updateに反応しないようにする
                bUFFDEBUFF.PermanenceFlg = true;
            }
        }
        #endregion
    }

    /// <summary>
    /// ギミック時にだけ生成するデータ
    /// </summary>
    public class GimmickTempData
    {
        /// <summary>
        /// Owner of the met gimmick buff.
        /// </summary>
        public CHAR.CharaData CharaData;
        /// <summary>
        /// The met gimmick buff itself; BattleGimmickAction marks it and may remove it.
        /// </summary>
        public BUFFDEBUFF uFFDEBUFF;
        /// <summary>
        /// Copy of the buff's gimmick ID, used to find the master definition.
        /// </summary>
        public EGIMICKID eGIMICKID;
    }
}
