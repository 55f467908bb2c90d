/*
 * Controls a battle character's on-field presence, camera and sound cues in a partial
 * MonoBehaviour attached to each battle character. Summon magic hides or re-shows the ally it
 * calls, but skips anyone listed in the save data's take-away list. StartTakeAway fills that list,
 * hides the victim, marks it dead and ends the battle in a loss if no party member is left alive;
 * the StopTakeAway methods reverse the visual and flag changes. A stun debuff removes one queued
 * enemy action. The other public methods, mostly parameterless, toggle effects, camera zoom and
 * sounds; the gimmick ones share a single _gimmikFX slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CHAR;
using ENEMY;
using CUT;
using BU;
using CALBETEC;
using MAGIC;

using COMDATA;
using DG.Tweening.Core.Easing;
using UnityEngine.Rendering.Universal;

namespace AM
{
    public partial class BattleActionManager : MonoBehaviour
    {
        #region プロパティ

        public AudioSource audioSource { get; set; }
        public bool blnCancelFlg { get; set; } //プレイヤーキャラ用 行動キャンセル可能フラグ

        /// <summary>
        /// Starts null; nearly every method here dereferences it, so it must be assigned before any
        /// of them runs.
        /// </summary>
        public CharaData charaData { get; set; } = null;
        public GameObject ShadowObject { get; set; } //影
        public bool ActionFlg { get; set; } //歩いてる途中の攻撃を防止
        public bool ActionFlg_DODGE { get; set; } //歩いてる途中の回避を防止
        public float cY { get; set; }

        public Vector3 battlePOS { get; set; }
        public Vector3 targetPOS { get; set; }

        public RectTransform rect { get; set; } = null;
        public GameObject BCUIStatus { get; set; } = null;
        public GameObject BUIHitCounter { get; set; } = null;

        #endregion

        #region 共通変数
        private OptionData _optionData { get; set; }
        /// <summary>
        /// Holds the take-away list that StartTakeAway appends to and StartSummonVisible reads, so
        /// it must be set before either is called.
        /// </summary>
        private SaveData _saveData { get; set; }
        #endregion

        #region プレイヤー用
        public COMDATA.CoSEQ AssistActionCoSEQ { get; set; }

        private bool _doAssistFlg { get; set; } = false;
        private bool _assistWaitFlg { get; set; } = false;
        private bool _playerStunFlg { get; set; } = false;
        private int _assistSeq { get; set; } = 0;
        #endregion

        #region Summon

        /// <summary>
        /// Resolves which ally a summon spell stands for, then shows it when flg is true or hides
        /// it when flg is false. Nothing happens, not even the sound, if no ally is resolved, none
        /// is found in the battle, or the ally has been carried off. The magic ID is checked first
        /// and the element second, so the element wins. For example, MG_Satansoul alone gives
        /// Mirajane, but MG_Satansoul with MAGE_LUCY gives Lucy.
        /// </summary>
        private void StartSummonVisible(MAGIC.EMAGICID eMAGICID, EELEMENT eLEMENT ,bool flg = false)
        {
            ECHARAID chara = ECHARAID.CH_None;
            switch (eMAGICID)
            {
                case EMAGICID.MG_Steeldragonsword:
                    chara = ECHARAID.CH_Gajil; break;
                case EMAGICID.MG_Thunderdragonjaw:
                    chara = ECHARAID.CH_Laxus; break;
                case EMAGICID.MG_Waterstreamslashing:
                    chara = ECHARAID.CH_Jubia; break;
                case EMAGICID.MG_Satansoul:
                    chara = ECHARAID.CH_Mirajane; break;
        
            }
            // Runs after the magic switch and overwrites its choice only for these two elements;
            // any other element keeps the magic-based result.
            switch (eLEMENT)
            {
                case EELEMENT.MAGE_GRAY:
                    chara = ECHARAID.CH_Gray; break;
                case EELEMENT.MAGE_LUCY:
                    chara = ECHARAID.CH_Lucy; break;
            }

            //マップにいるキャラか判定
            if (chara == ECHARAID.CH_None)
            {
                return;
            }
            // Matches by character ID across every battle character, so each one must have a
            // BattleActionManager with PlayerData loaded; Find yields null when no one matches.
            var ctarget = SingletonMonoBehaviour<BattleManager>.Ins.BCHARs.Find(b => b.GetComponent<BattleActionManager>().charaData.PlayerData.eCHARAID == chara);
            if(ctarget == null)
            {
                return;
            }
            //つれさられはNG
            bool fff = false;
            // A carried-off ally must stay hidden, so a summon may neither reveal nor re-hide it;
            // the loop keeps scanning after a match, which does not change the result.
            foreach (var so in _saveData.tmpBattleData.takeAwayDatas)
            {
                if (so.TakaAway_BCHARA.GetComponent<BattleActionManager>().charaData.PlayerData.eCHARAID == chara)
                {
                    fff = true;
                }
            }
                
            if(fff)return;
            // Show branch: sprite and shadow come back, stale triggers are cleared, and then
            // exactly one state trigger is set, "ready" for a living ally or "death_stay" for a
            // dead one.
            if(flg)//キャラ出す
            {
                ctarget.GetComponent<SpriteRenderer>().enabled = true; //元に戻す
                GetBattleActionManager(ctarget).ShadowObject.SetActive(true); //影を出す
                GetBattleActionManager(ctarget).ResetTriggers(ctarget.GetComponent<Animator>());
                if (!ctarget.GetComponent<BattleActionManager>().charaData.DeathFlg)//復活
                {
                    ctarget.GetComponent<Animator>().SetTrigger("ready");
                }
                else//死亡
                {
                    ctarget.GetComponent<Animator>().SetTrigger("death_stay");   
                }
            }
            else  //キャラ消す
            {
                // Triggers are cleared before hiding so no pending trigger fires while the sprite
                // is off or when it is shown again later.
                GetBattleActionManager(ctarget).ResetTriggers(ctarget.GetComponent<Animator>());
                ctarget.GetComponent<SpriteRenderer>().enabled = false; //非表示
                GetBattleActionManager(ctarget).ShadowObject.SetActive(false); //影を消す
            }
            
            // Sound and summon effect play in both branches, anchored on the ally with the dodge
            // offset reused as the position offset.
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_summon);
            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.SummonFx, ctarget.transform, _battleActionManagerVariable.DodgeFxPosOffset);
        }
        #region 奪い去り

        /// <summary>
        /// Carries off the target, with this object as the abductor. The pairing is recorded in the
        /// take-away list, the target is marked dead and hidden with its shadow, and debuffs of the
        /// given value type are cleared. Afterwards the live-party list is refreshed and the battle
        /// is lost when it is empty. The list is read right after UPDLiveSEQ, so the loss check
        /// uses the refreshed state.
        /// </summary>
        private void StartTakeAway(GameObject target, EVALUTYPE_BUFFDEBUFF eVALUTYPE)
        {

            CharaData cD = GetBattleActionManager(target).charaData;

            // Resets the target's block parameters before it leaves the field.
            cD.blockPrm.Init();
            //連れ去り配列に追加 プレイヤー/エネミーを判別
            TakeAwayData taD = new TakeAwayData();
            taD.ENEMY_BCHARA = this.gameObject;            //連れ去り側
            taD.TakaAway_BCHARA = target;              //連れ去られる側
            // StartSummonVisible and other readers of this list identify the victim through
            // TakaAway_BCHARA, so that GameObject must keep its BattleActionManager.
            _saveData.tmpBattleData.takeAwayDatas.Add(taD);
            //死体フラグをオン
            cD.DeathFlg = true;
            //ResetTriggers.
            GetBattleActionManager(target).ResetTriggers(target.GetComponent<Animator>());
            //非表示にする
            target.GetComponent<SpriteRenderer>().enabled = false;//非表示
            Debug.Log("味方連れ去り！！@@@@@");
            GetBattleActionManager(target).ShadowObject.SetActive(false); //影を消す
            // The flag cleared here belongs to the abductor, not to the target.
            _onDamage = false;//はじかれを直すために消す

            ClearDBD(cD, eVALUTYPE);

            GetComponentInParent<BattleManager>().UPDLiveSEQ();

            if (GetComponentInParent<BattleManager>().LivePartySEQs.Count == 0)
            {
                GetComponentInParent<BattleManager>().Lose();
            }
        }
        /// <summary>
        /// Returns a carried-off target to the field. The sprite and "ready" animation come back,
        /// the localized return text pops up, dodge effect and sound play, MP is set to MpGain, the
        /// shadow is shown and the death flag is cleared. It only touches the target's display and
        /// CharaData.
        /// </summary>
        public void StopTakeAwasy(GameObject target)
        {
            CharaData cD = GetBattleActionManager(target).charaData;

            //表示させる
            target.GetComponent<SpriteRenderer>().enabled = true;//表示
            GetBattleActionManager(target).ResetTriggers(target.GetComponent<Animator>());
            target.GetComponent<Animator>().SetTrigger("ready");
            // The popup runs as a coroutine on this component, so this object must stay active
            // until it finishes.
            StartCoroutine(PopOther(ECHARATYPE.PLAYER, cD.SEQ, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TAKE_AWAY_RETURN), EMAGICKIND.NONE, 0f, 0f, 1.8f, 26f, 0.05f));

            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.DodgeFx, target.transform,
            _battleActionManagerVariable.DodgeFxPosOffset);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(_battleActionManagerVariable.DodgeSE);
            // MP is set to the MpGain value, not to what the character had before it was taken.
            cD.currentMp = cD.MpGain;//MP初期化
            GetBattleActionManager(target).ShadowObject.SetActive(true); //影を復活させる
            
            //死体フラグを直す
            cD.DeathFlg = false;
        }
        /// <summary>
        /// Same return sequence as StopTakeAwasy, applied to the character this component belongs
        /// to instead of a passed target.
        /// </summary>
        public void StopTakeAway()
        {
            CharaData cD = charaData;
            //表示させる
            gameObject.GetComponent<SpriteRenderer>().enabled = true;//表示
            ResetTriggers(gameObject.GetComponent<Animator>());
            gameObject.GetComponent<Animator>().SetTrigger("ready");
            StartCoroutine(PopOther(ECHARATYPE.PLAYER, cD.SEQ, SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_TAKE_AWAY_RETURN), EMAGICKIND.NONE, 0f, 0f, 1.8f, 26f, 0.05f));

            SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(_battleActionManagerVariable.DodgeFx, gameObject.transform,
            _battleActionManagerVariable.DodgeFxPosOffset);
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(_battleActionManagerVariable.DodgeSE);
            cD.currentMp = cD.MpGain;//MP初期化
            ShadowObject.SetActive(true); //影を復活させる

            //死体フラグを直す
            cD.DeathFlg = false;
        }

        #endregion

        #region ER判定
        //デバフ 行動スタン
        private bool ProbStun(COMDATA.BUFFDEBUFF bUFFDEBUFF, GameObject C)
        {
            // Looks up the master entry by ID; the ID must exist in buffDebuffMaster, since item
            // is dereferenced without a check.
            var item = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs
                .Find(bd => bd.ID == bUFFDEBUFF.ID);
            // STUN_VALUE.eMAGICTYPE picks the rule: NONE means any ATTACK, DEFFENSE or SUPPORT
            // action qualifies, otherwise only that exact type.
            var bd = item.STUN_VALUE;
            CharaData cD = null;
            bool F = false;

            cD = C.GetComponent<BattleActionManager>().charaData;
            // Stuns the enemy group tied to C by deleting the first matching action from its next
            // queued sequence, then plays the debuff's effect and sound. It returns true only when
            // an action was removed. Example: queue [NONE, ATTACK, SUPPORT] with rule NONE skips
            // index 0, matches index 1, and leaves [NONE, SUPPORT].
            var eD = SingletonMonoBehaviour<BattleManager>.Ins.GetEnemyDataGroup(cD);
            if (bd.eMAGICTYPE == EMAGICTYPE.NONE)
            {
                // i tracks the index of the current entry; break leaves it on the match so
                // RemoveAt hits that entry. Removal waits until after the foreach because changing
                // the list during enumeration would throw.
                int i = 0;
                bool ff = false;
                //探索
                foreach (SelectMagic selectMagic in eD.NextCoSEQ.ASEQ)
                {
                    Magic mag = selectMagic.magic;

                    if (mag.TYPE == EMAGICTYPE.ATTACK || mag.TYPE == EMAGICTYPE.DEFFENSE || mag.TYPE == EMAGICTYPE.SUPPORT)
                    {
                        Debug.Log("デバフ スタン対象発見" + mag.TYPE.ToString());
                        ff = true;
                        break;
                    }
                    i++;
                }
                if (ff)
                {
                    SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(item.EFFECT, C.transform);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(item.SE, 1);
                    Debug.Log("デバフ スタン成功");
                    eD.NextCoSEQ.ASEQ.RemoveAt(i);
                    F = true;
                }
                else
                {
                    Debug.Log("デバフ スタン失敗対象なし");
                }

            }
            else
            {
                // Same search as above but with an exact type match; only the first matching
                // action is removed even if several qualify.
                int i = 0;

                bool ff = false;
                //探索
                foreach (SelectMagic selectMagic in eD.NextCoSEQ.ASEQ)
                {
                    Magic mag = selectMagic.magic;

                    if (mag.TYPE == bd.eMAGICTYPE)
                    {
                        Debug.Log("デバフ TYPEスタン対象発見" + mag.TYPE.ToString());
                        ff = true;
                        break;
                    }
                    i++;
                }
                if (ff)
                {
                    SingletonMonoBehaviour<UtilityManager>.Ins.PlayFx(item.EFFECT, C.transform);
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(item.SE, 1);
                    Debug.Log("デバフ TYPEスタン成功");
                    eD.NextCoSEQ.ASEQ.RemoveAt(i);
                    F = true;
                }
                else
                {
                    Debug.Log("デバフ TYPEスタン失敗対象なし");
                }
            }
            return F;
        }
        #endregion

        #endregion


        /// <summary>
        /// Clears every Trigger parameter on the animator, so a trigger set earlier but never
        /// consumed cannot fire when the character is shown or re-animated. Bool, float and int
        /// parameters are left untouched.
        /// </summary>
        public void ResetTriggers(Animator self)
        {
            var parameters = self.parameters;
            foreach (AnimatorControllerParameter parameter in parameters)
            {
                if (parameter.type == AnimatorControllerParameterType.Trigger)
                {
                    self.ResetTrigger(parameter.name);
                }

            }
        }

        #region アニメーションイベント

        public void AwakeCut()
        {
            _cutSceneFLG = true;
        }
        /// <summary>
        /// Saves the current pivot in _pivotBK before centering it. ResetPivot restores from that
        /// backup, so the two must be paired; calling this twice in a row overwrites the backup
        /// with the centered pivot.
        /// </summary>
        public void ChangeCenterPivot()
        {
            _pivotBK = gameObject.GetComponent<RectTransform>().pivot;
            gameObject.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        }
        public void ResetPivot()
        {
            gameObject.GetComponent<RectTransform>().pivot = _pivotBK;
        }
        /// <summary>
        /// コマンドウィンドウインジケータ有効化コントロール
        /// </summary>
        /// <param name="Flg"></param>
        public void EnableButtonIndicator(bool Flg)
        {
            // Changes only whether the indicator accepts input, not whether it is visible.
            _buttonIndicator.GetComponent<CanvasGroup>().interactable = Flg;
        }


        public void Event_StopTrail()
        {
            gameObject.GetComponent<Trail2D.SpriteTrail>().enabled = false;
        }
        public void Event_StartTrail()
        {
            gameObject.GetComponent<Trail2D.SpriteTrail>().enabled = true;
        }
        /// <summary>
        /// Only HARD and METAL bodies make a sound, and the hard one passes extra playback
        /// arguments including 0.3f; every other body type stays silent.
        /// </summary>
        public void PlayBodySE()
        {
            switch (charaData.bODYTYPE)
            {
                case ENEMY.EBODYTYPE.HARD:
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_body_hard, false, 0, 0.3f);
                    break;
                case ENEMY.EBODYTYPE.METAL:
                    SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_body_metal);
                    break;
            }
        }

        /// <summary>
        /// Destroys any gimmick effect still attached before creating the new one, so a character
        /// never carries more than one. The effect is parented to the character at half of
        /// FXadjustY; for example, 80 places it at local y 40. This requires enemyData, so it is
        /// meant for enemy characters.
        /// </summary>
        public void PlayGimmickFire()
        {
            if (_gimmikFX != null)
            {
                Destroy(_gimmikFX);
                _gimmikFX = null;
            }

            // Fire is the only gimmick method here that sets GimmikFireFLG to true; omen, cancel
            // and end all set it to false.
            charaData.GimmikFireFLG = true;
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.GimmickFireSE);
            _gimmikFX = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.GimmickFireFx);
            _gimmikFX.transform.SetParent(gameObject.transform);
            _gimmikFX.transform.localPosition = new Vector3(0, charaData.enemyData.FXadjustY / 2);
            _gimmikFX.GetComponent<ParticleSystem>().Play();
        }

        /// <summary>
        /// Swaps in the charge effect with the same placement as the fire effect, and clears the
        /// fire flag.
        /// </summary>
        public void PlayGimmickOmen()
        {
            if (_gimmikFX != null)
            {
                Destroy(_gimmikFX);
                _gimmikFX = null;
            }

            charaData.GimmikFireFLG = false;

            _gimmikFX = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.GimmickChargeFx);
            _gimmikFX.transform.SetParent(gameObject.transform);
            _gimmikFX.transform.localPosition = new Vector3(0, charaData.enemyData.FXadjustY / 2);
            _gimmikFX.GetComponent<ParticleSystem>().Play();
        }

        /// <summary>
        /// Swaps in the cancel effect and plays a burst sound and a shield sound together; the
        /// cancel effect stays attached until another gimmick method replaces or ends it.
        /// </summary>
        public void PlayGimmickCancle()
        {
            if (_gimmikFX != null)
            {
                Destroy(_gimmikFX);
                _gimmikFX = null;
            }

            charaData.GimmikFireFLG = false;

            //破壊音
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_ice_burst_m);
            //防御音
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_ice_shield);
			
            _gimmikFX = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable.GimmickCancelFx);
            _gimmikFX.transform.SetParent(gameObject.transform);
            _gimmikFX.transform.localPosition = new Vector3(0, charaData.enemyData.FXadjustY / 2);
            _gimmikFX.GetComponent<ParticleSystem>().Play();
        }

        /// <summary>
        /// Clears the flag and removes the current effect without creating a new one.
        /// </summary>
        public void PlayGimmickEnd()
        {
            charaData.GimmikFireFLG = false;
            if (_gimmikFX != null)
            {
                Destroy(_gimmikFX);
                _gimmikFX = null;
            }
        }
        /// <summary>
        /// Moves the action marker according to the number of battle characters; counts other than
        /// 1 to 3 keep whatever position it already had. Example: two characters put it at (64.2,
        /// 67).
        /// </summary>
        public void PlayActionFX(bool flg)
        {
            switch (SingletonMonoBehaviour<BattleManager>.Ins.BCHARs.Count())
            {
                case 1:
                    _ActionFX.transform.localPosition = new Vector3(62.2f, 68);
                    break;
                case 2:
                    _ActionFX.transform.localPosition = new Vector3(64.2f, 67);
                    break;
                case 3:
                    _ActionFX.transform.localPosition = new Vector3(66.2f, 65.5f);
                    break;
            }
            _ActionFX.SetActive(flg);
        }

        #region TEST SP攻撃の奴
        public void StopEnemyActionFX()
        {
            _EnemyGimmikFX_A.SetActive(false);
            _EnemyGimmikFX_B.SetActive(false);
            _EnemyGimmikFX_C.SetActive(false);
        }
        public void PlayEnemyActionFX(bool flg, BUIEnemyStatusPanelManager.EBSTATE eBSTATE, Vector3 statuspos)
        {
        }
        #endregion

        /// <summary>
        /// インジケータの高さ調整 イベントなどで行数ボタンが変わったりしたときのため
        /// </summary>
        /// <param name="height"></param>
        public void SetIndicatorHeight(float height)
        {
            // Keeps the current width and replaces only the height.
            _buttonIndicator.GetComponent<RectTransform>().sizeDelta = new Vector2(_buttonIndicator.GetComponent<RectTransform>().sizeDelta.x, height);
        }

        /// <summary>
        /// インジケータ取ってくる
        /// </summary>
        public GameObject GetIndicator()
        {
            // Returns the live object, so a caller's changes affect the indicator itself.
            return _buttonIndicator;
        }
        #endregion

        #region イベント用
        public bool DEATHFLG { get; set; } = false;      //ストーリに影響

        #region ギミック
        public BattleManager _battleManager { get; set; } = null;
        #endregion

        /// <summary>
        /// Spawns the victory effect for this character about 40 units above its local position,
        /// under the BattleManager transform. worldPositionStays is false, so the position is read
        /// in the BattleManager's local space. It may only be called for the ten IDs listed: for
        /// any other ID displayFx stays null and the lines after the switch dereference it.
        /// </summary>
        public void Event_WinFX()
        {
            GameObject displayFx = null;
            var pos = Vector3.zero;
            switch (charaData.PlayerData.eCHARAID)
            {
                case CHAR.ECHARAID.CH_Natsu:
                    displayFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.NatsuWin);
                    pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 40, 0);
                    break;
                case CHAR.ECHARAID.CH_Gray:
                    displayFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.GrayWin);
                    pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 40, 0);
                    break;
                case CHAR.ECHARAID.CH_Erza:
                    displayFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.ErzaWin);
                    pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 40, 0);
                    break;
                case CHAR.ECHARAID.CH_Wendy:
                    displayFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.WendyWin);
                    pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 40, 0);
                    break;
                case CHAR.ECHARAID.CH_Lucy:
                    displayFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.LucyWin);
                    pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 40, 0);
                    break;
                case CHAR.ECHARAID.CH_Gajil:
                    displayFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.GajilWin);
                    pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 40, 0);
                    break;
                case CHAR.ECHARAID.CH_Jubia:
                    displayFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.JubiaWin);
                    pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 40, 0);
                    break;
                case CHAR.ECHARAID.CH_Mirajane:
                    displayFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.MirajaneWin);
                    pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 40, 0);
                    break;
                case CHAR.ECHARAID.CH_Laxus:
                    displayFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.LaxusWin);
                    pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 40, 0);
                    break;
                case CHAR.ECHARAID.CH_Gildarts:
                    displayFx = Instantiate(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.generalPrefab.GildartsWin);
                    pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 40, 0);
                    break;
            }

            displayFx.transform.SetParent(SingletonMonoBehaviour<BattleManager>.Ins.transform, false);
            displayFx.transform.localPosition = pos;
            displayFx.GetComponent<ParticleSystem>().Play();
        }

        #region イベント用カメラ操作
        /// <summary>
        /// All zoom methods here do nothing when the BattleCamera option is off; otherwise they
        /// reset the camera first and then zoom onto this object.
        /// </summary>
        public void Event_ZoomIn()
        {
            if (SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera)
            {
                var camera = new ProCameraData();
                camera.ZoomDuration = 0.2f;
                camera.ZoomOffsetY = -0.2f;
                camera.ZoomRate = 160f;
                SingletonMonoBehaviour<BattleManager>.Ins.ResetCamera();
                SingletonMonoBehaviour<BattleManager>.Ins.ZoomCameraSelf(gameObject, camera, ESIZE.S);
            }
        }
        /// <summary>
        /// Same as Event_ZoomIn but with a smaller rate (140) and a positive vertical offset (0.1).
        /// </summary>
        public void Event_ZoomIn_Satan()
        {
            if (SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera)
            {
                var camera = new ProCameraData();
                camera.ZoomDuration = 0.2f;
                camera.ZoomOffsetY = 0.1f;
                camera.ZoomRate = 140f;
                SingletonMonoBehaviour<BattleManager>.Ins.ResetCamera();
                SingletonMonoBehaviour<BattleManager>.Ins.ZoomCameraSelf(gameObject, camera, ESIZE.S);
            }
        }
        /// <summary>
        /// The zoom size comes from enemyData.eSIZE rather than the fixed S, so this needs enemy
        /// data. ResetCamera runs before the fields are filled, which is harmless because the
        /// ProCameraData instance is local.
        /// </summary>
        public void Event_ZoomOut()
        {
            if (SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera)
            {
                var camera = new ProCameraData();
                SingletonMonoBehaviour<BattleManager>.Ins.ResetCamera();
                camera.ZoomDuration = 0.2f;
                camera.ZoomRate = 250;
                camera.ZoomOffsetX = -0.3f;
                SingletonMonoBehaviour<BattleManager>.Ins.ZoomCameraSelf(gameObject, camera, charaData.enemyData.eSIZE);
            }
        }
        /// <summary>
        /// Restores the default view by resetting the camera and re-registering its target objects.
        /// </summary>
        public void Event_ZoomDefault()
        {
            if (SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera)
            {
                SingletonMonoBehaviour<BattleManager>.Ins.ResetCamera();
                SingletonMonoBehaviour<BattleManager>.Ins.AddCameraTargetObjs();
            }
        }
        public void Event_ActionFLG()
        {
            ActionFlg = true;
        }
        #endregion
        #region イベント用SE操作
        /// <summary>
        /// Each PlaySE_ method plays one fixed sound effect and uses no character state.
        /// </summary>
        public void PlaySE_Landing()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_landing);
        }
        public void PlaySE_Step()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_step);
        }
        public void PlaySE_Back()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_back);
        }
        public void PlaySE_HeavyLanding()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_boss_landing);
        }
        public void PlaySE_Metal()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_body_metal);
        }
        public void PlaySE_hit_S()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_hit_s);
        }
        public void PlaySE_hit_M()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_hit_m);
        }
        public void PlaySE_hit_L()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_hit_l);
        }
        public void PlaySE_Hard()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_body_hard);
        }
        public void PlaySE_Twinkl()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_twinkl);
        }
        public void PlaySE_Dash()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_dash);
        }
        public void PlaySE_ZoomIn()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomin);
        }
        public void PlaySE_ZoomOut()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_adv_zoomout);
        }
        /// <summary>
        /// Uses the king zoom duration, zoom and position from the battle master variables, and
        /// only when the battle camera option is on.
        /// </summary>
        public void Event_ZoomKing()
        {
            if (SingletonMonoBehaviour<SystemSaveDataManager>.Ins.optionData.BattleCamera)
            {
                SingletonMonoBehaviour<BattleCameraManager>.Ins.CameraReset(SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.battleManagerVariable.ZoomKingDuration, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.battleManagerVariable.ZoomKing, SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.ScreenBattle.battleManagerVariable.PosKingCamera);
            }
        }

        public void PlaySE_ChargeFire_M()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_charge_fire_m);
        }

        public void PlaySE_ChargeIce_M()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_charge_ice_m);
        }

        public void PlaySE_Explosion_S()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_explosion_s);
        }

        public void PlaySE_Explosion_M()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_explosion_m);
        }

        public void PlaySE_Explosion_L()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_explosion_l);
        }

        public void PlaySE_Thunder_L()
        {
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE(AUDIO.ESE.se_btl_thunder_l);
        }

        // ウェンディのフィナーレ召喚獣再生
        public void PlayWendyWin()
        {
            // Holds the magic IDs that get a summon; entries are removed once used, so each ID
            // spawns at most once even if several slots hold it.
            var effectMagic = new List<EMAGICID>();
            effectMagic.Add(EMAGICID.MG_Whitemoon);

            var yCount = 0;

            var pos = new Vector3();
            var dx = 0f;
            var dy = 0f;

            // The summon is given this sprite's sort order so it is layered relative to the
            // character.
            int order = gameObject.GetComponent<SpriteRenderer>().sortingOrder;
            // Walks the equipped lacryma's slots in order. Example: slots [Whitemoon, Whitemoon]
            // spawn a single summon at x - 40, y + 35, with yCount 1.
            foreach (MagicSlotData mag in charaData.PlayerData.currentLacryma.MagicList)
            {
                pos = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y + 35, 0);
                if (effectMagic.Count(s => s == mag.EMAGICID) > 0)
                {
                    yCount++;

                    effectMagic.RemoveAll(s => s == mag.EMAGICID);


                    // Only the first summon sets an offset; dx and dy are declared outside the
                    // loop, so any later summon would reuse (-40, 0).
                    if (yCount == 1)
                    {
                        dx = -40;
                        dy = 0;
                    }
                    pos.x += dx;
                    pos.y += dy;

                    var summonObj = GameObject.Instantiate(_summonObjPrefab);
                    summonObj.transform.SetParent(SingletonMonoBehaviour<GameManager>.Ins.GetScreenBattle().transform);
                    summonObj.transform.localPosition = pos;
                    // yCount is passed as the summon's index, and the element is fixed to NONE.
                    summonObj.GetComponent<SummonManager>().Init(mag.EMAGICID, yCount, order, COMDATA.EELEMENT.NONE);
                }
            }
        }
        #endregion
        #endregion

    }

}
