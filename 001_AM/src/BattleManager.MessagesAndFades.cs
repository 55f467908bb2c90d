/*
 * Creates and removes the battle's on-screen action messages, and runs the slow-motion, fade and
 * particle effects used for actions, special skills, defeat, wave changes and background swaps.
 * Player action messages are kept in order in _actionMessages under the battle-info canvas:
 * ShowActionMessage appends one per selected magic, ShowExActionMessage inserts extra actions
 * after the assist-magic messages, and terminateActionMessege destroys the whole list. Most
 * effects are coroutines that must be run with StartCoroutine; each creates an object or changes a
 * color, waits, then destroys the object or restores the color. Lose resets the UI and each party
 * member's guard state, then hands off to LoseWait, which shows the failure text and closes the
 * battle screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using COMDATA;
using Common;
using DamageNumbersPro;
using DG.Tweening;
using DUN;
using ENEMY;
using LANTAN;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using AM;
using MAGIC;
using ABILITY;
using SYS;
using NAVI;
using CUT;

/// <summary>
///バトルマネージャー
/// </summary>
public partial class BattleManager : SingletonMonoBehaviour<BattleManager>
{

    /// <summary>
    /// The text is the localized extra-action prefix joined to the magic's localized name. The
    /// message is numbered from 1 and takes MPCOST and MSGWITEDURATION straight from the magic.
    /// Example: index 2 with assistMessageCount 1 inserts at slot 3 and shows number 4. List.Insert
    /// throws if index + assistMessageCount is greater than the current message count.
    /// </summary>
    public void ShowExActionMessage(int index, Magic magic)
    {
        string targetstr = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXTRA_ACTION_MESSAGE.ToString()) + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, magic.ID.ToString());
        /*補助魔法の分も結果に入ってくるから＋しないと行動の前に出てしまう*/
        _actionMessages.Insert(index + assistMessageCount, Instantiate(_messageBattleActionPrefab));
        _actionMessages[index + assistMessageCount].transform.SetParent(_bDUIMessageBattleInfoCanvas.transform);
        //行動状態のメッセージ設定
        _actionMessages[index + assistMessageCount].GetComponent<MessageManager>().SetMessage(targetstr, magic.MPCOST, index + 1 + assistMessageCount, EMESSAGETYPE.ASSIST, 1f, -20f, EABILITID.AB_NONE, "", null);
        _actionMessages[index + assistMessageCount].GetComponent<MessageManager>().SetActionTextColor(magic.MSGWITEDURATION);
        // Inserting pushes later messages down by one slot, so the new message and every message
        // after it are positioned again.
        for (int i = index + assistMessageCount; i < _actionMessages.Count; i++)
            _actionMessages[i].GetComponent<MessageManager>().SetMessagePos(MessageManager.EMESSAGEPOS.MSSGPOS_DOWN, 0);
        return;
    }
    /// <summary>
    /// Appends one READY message per selected magic, in list order, and stores it in
    /// sm.ActionMessage so later steps can reach the message for that magic. The cost shown comes
    /// from sm.MpCost, not from the magic's base MPCOST.
    /// </summary>
    private void ShowActionMessage(ref List<SelectMagic> selectmagics)
    {
        int TOTALCOST = 0;
        selectmagics.ForEach(sm =>
        {
            TOTALCOST = TOTALCOST + sm.magic.MPCOST;

            Magic magic = sm.magic;
            string tempstr = "";
            // Slots flagged ex build their text from the SYSTEM_EXCARD format with the magic name
            // as VALUE. A null slot or a normal slot shows just the name.
            if ((sm.magicSlotData != null) && sm.magicSlotData.ex)
            {
                StringConv conv = new StringConv();
                conv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_EXCARD.ToString());
                conv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, magic.ID.ToString());
                tempstr = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(conv);
            }
            else
                tempstr = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, magic.ID.ToString());

            _actionMessages.Add(Instantiate(_messageBattleActionPrefab));
            _actionMessages[_actionMessages.Count - 1].transform.SetParent(_bDUIMessageBattleInfoCanvas.transform);
            //予定行動メッセージ準備中メッセージ設定
            _actionMessages[_actionMessages.Count - 1].GetComponent<MessageManager>().SetMessage(tempstr, sm.MpCost, _actionMessages.Count, EMESSAGETYPE.READY, 0.01f, -30f, EABILITID.AB_NONE, "", null);

            sm.ActionMessage = _actionMessages[_actionMessages.Count - 1];
        });
        return;
    }

    /// <summary>
    /// The enemy's announced action goes on the left canvas. Only one reference is kept, and each
    /// call replaces it.
    /// </summary>
    public void ShowActionMessageEnemy(string msg)
    {
        _messageBattleActionEnemy = Instantiate(_messageBattleActionEnemyPrefab);
        _messageBattleActionEnemy.transform.SetParent(_bDUIMessageLeftCanvas.transform);
        //予定行動メッセージ準備中メッセージ設定
        _messageBattleActionEnemy.GetComponent<MessageManager>().SetMessage(msg, EMESSAGETYPE.ENEMY, 0.2f);
        return;
    }

    /// <summary>
    /// Entries destroyed elsewhere compare equal to null in Unity and are skipped. Clearing the
    /// list makes the next turn's numbering start again at 1.
    /// </summary>
    public void terminateActionMessege()
    {
        _actionMessages.ForEach(am =>
        {
            if (am != null) Destroy(am);
        });
        _actionMessages.Clear();
    }

    private void terminateBattleInfo()
    {
        if (_messageBattleinfo != null)
            Destroy(_messageBattleinfo);
    }
    /// <summary>
    /// Places the battle-info message at the origin of the battle-info canvas and starts it in the
    /// READY state. terminateBattleInfo destroys it if it exists.
    /// </summary>
    private void createBattleInfoMessage()
    {
        _messageBattleinfo = Instantiate(_messageBattleinfoPrefab);
        _messageBattleinfo.transform.SetParent(_bDUIMessageBattleInfoCanvas.transform);
        _messageBattleinfo.transform.localPosition = new Vector3(0f, 0f);
        _messageBattleinfo.GetComponent<MessageBattleInfoManager>().InitMessage(EMESSAGETYPE.READY);
    }


    /// <summary>
    /// WaitForSeconds counts scaled time, so the real pause is wait divided by scale: the defaults
    /// of 0.1 and 0.4 give about 0.25 s. Afterwards the time scale is set back to 1, not to
    /// whatever value it had before.
    /// </summary>
    public IEnumerator WaitSlow(float wait = 0.1f, float scale = 0.4f)
    {
        Time.timeScale = scale;
        yield return new WaitForSeconds(wait);
        Time.timeScale = 1;

    }

    /// <summary>
    /// The waitslow flag stops slowdowns from overlapping: a call made while one is running only
    /// waits beforeWait and then ends. With winflg, scale 0.3 lasts 0.2 scaled seconds, about 0.67
    /// s real. Otherwise the defaults of scale 0.1 and wait 0.2 give about 2 s of real time.
    /// </summary>
    public IEnumerator WaitSlow(bool winflg = true, float scale = 0.1f, float wait = 0.2f, float beforeWait = 0)
    {
        yield return new WaitForSeconds(beforeWait); // 少し待つ
        if (waitslow == false)
        {//敵が攻撃頻発してたら倍速しない
            waitslow = true;
            if (winflg)
            {
                Time.timeScale = 0.3f;
                yield return new WaitForSeconds(0.2f);
            }
            else
            {
                Time.timeScale = scale;
                yield return new WaitForSeconds(wait);
            }
            Time.timeScale = 1;
            waitslow = false;
        }
    }

    /// <summary>
    /// The fade object is parented with worldPositionStays false, so it keeps its local layout
    /// under BDUIManager. The fade itself is left to FadeManager.Fade.
    /// </summary>
    public void StartFade(FadeManager.EFADETYPE eFADETYPE, bool fadeblackflg = false, float wait = 0.2f, bool forceblack = false)
    {
        var newobj = Instantiate(FadePrefab);
        newobj.transform.SetParent(BDUIManager.Ins.transform, false);// 親グループの子オブジェクトとして配置
        newobj.transform.localPosition = new Vector3(0f, 0f);// 親グループの子オブジェクトの位置でよい
        newobj.GetComponent<FadeManager>().Fade(eFADETYPE, fadeblackflg, wait, forceblack);

    }

    /// <summary>
    /// DOFade returns at once, so DURATION is counted from the start of the fade-in. The fade-out
    /// tween is started and the coroutine then ends without waiting for it.
    /// </summary>
    public IEnumerator CoAntenNoBehavior(float DURATION = 0, float DURATION_SUB = 0)
    {
        gameObject.GetComponent<CanvasGroup>().DOFade(1.0f, DURATION_SUB);
        yield return new WaitForSeconds(DURATION);
        gameObject.GetComponent<CanvasGroup>().DOFade(0.0f, DURATION_SUB);
    }
    /// <summary>
    /// The wait matches the fade-out time, so the object is fully hidden just as the fade back in
    /// begins. The coroutine ends as that fade-in starts.
    /// </summary>
    public IEnumerator CoMeitenNoBehavior(float DURATION = 0, float DURATION_SUB = 0)
    {
        gameObject.GetComponent<CanvasGroup>().DOFade(0.0f, DURATION);
        yield return new WaitForSeconds(DURATION);
        gameObject.GetComponent<CanvasGroup>().DOFade(1.0f, DURATION);
    }

    /// <summary>
    /// Lets callers that are not coroutines start Fade.
    /// </summary>
    public void DeathFade(GameObject C, int DURATION = 0, float DURATION_SUB = 0.2f, GameObject sh = null)
    {
        StartCoroutine(Fade(C, DURATION, DURATION_SUB, sh));
    }
    /// <summary>
    /// Alpha falls from 100/100 to 0/100 in 101 steps, with the RGB held at grey 0.5. Each non-null
    /// sprite adds its own wait per step, so the defaults take 101 × 0.2 = 20.2 s for one sprite
    /// and 40.4 s when sh is also given. If both are null, the loop finishes without yielding.
    /// </summary>
    public IEnumerator Fade(GameObject C, int DURATION = 0, float DURATION_SUB = 0.2f, GameObject sh = null)
    {
        // One WaitForSeconds object is reused for every step instead of creating one each time.
        var waitmin = new WaitForSeconds(DURATION_SUB);
        int n = 100;
        while (n >= 0)
        {
            // Checked on every step, so a sprite destroyed partway through is skipped from then
            // on.
            if (C != null)
            {
                C.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, (n / 100f));
                yield return waitmin;
            }
            if (sh != null)
            {
                sh.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, (n / 100f));
                yield return waitmin;
            }
            --n;
        }
    }

    /// <summary>
    /// スペシャル用フェードイン・アウト
    /// </summary>
    public IEnumerator SpecialFadeBG(float wait = 1f)
    {
        // After a 0.1 s delay the background is tinted purple. Afterwards it is set to plain
        // white, not to the color it had before.
        yield return new WaitForSeconds(0.1f);
        this._imgeBackGround.GetComponent<Image>().color = new Color(0.4f, 0.3f, 0.7f, 1);

        yield return new WaitForSeconds(wait);
        this._imgeBackGround.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
    }
    /// <summary>
    /// The effect is placed at the origin of the sub-canvas, played after 0.1 s, and destroyed
    /// after wait whether or not its particles have finished.
    /// </summary>
    public IEnumerator NomalFade(float wait = 0.2f)
    {
        {
            GameObject fx = Instantiate(_specialNormalfxPrefab);
            fx.transform.SetParent(GameManager.Ins._canvasSub.transform);
            fx.transform.localPosition = Vector3.zero;
            yield return new WaitForSeconds(0.1f);
            fx.GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(wait);
            Destroy(fx);
        }
    }


    /// <summary>
    /// Unlike NomalFade, the effect is a child of this manager's object. If no combo prefab is set,
    /// nothing happens.
    /// </summary>
    public IEnumerator ComboFade(float wait)
    {
        GameObject fx = null;
        if (_systemVariableMaster.ScreenBattle.ComboEffect.COMBO_HITFX_Prefab != null)
            fx = Instantiate(_systemVariableMaster.ScreenBattle.ComboEffect.COMBO_HITFX_Prefab);
        if (fx == null)
            yield break;
        fx.transform.SetParent(gameObject.transform);
        fx.transform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(0.1f);
        fx.GetComponent<ParticleSystem>().Play();
        yield return new WaitForSeconds(wait);
        Destroy(fx);
    }

    /// <summary>
    /// Works like ComboFade but uses the unison prefab, checking it for null before anything is
    /// created.
    /// </summary>
    public IEnumerator UnisonFade(float wait)
    {
        if (_systemVariableMaster.ScreenBattle.ComboEffect.UNISON_COMBO_HITFX_Prefab == null)
            yield break;
        {
            GameObject fx = Instantiate(_systemVariableMaster.ScreenBattle.ComboEffect.UNISON_COMBO_HITFX_Prefab);
            fx.transform.SetParent(gameObject.transform);
            fx.transform.localPosition = Vector3.zero;
            yield return new WaitForSeconds(0.1f);
            fx.GetComponent<ParticleSystem>().Play();
            yield return new WaitForSeconds(wait);
            Destroy(fx);
        }
    }

    /// <summary>
    /// SPECIALスキル用フェード　暗転アニメ
    /// </summary>
    public IEnumerator SpecialFade(int SEQ, int ENEMYSEQ, bool ALL = false, bool ALLENEMY = false, float wait = 1f, MAGIC.EFORCETARGET eFORCETARGET = MAGIC.EFORCETARGET.NONE, MAGIC.EFADEEFFECT eFADEEFFECT = MAGIC.EFADEEFFECT.SPECIAL, GameObject charaobj = null, ECHARATYPE eCHARATYPE = ECHARATYPE.PLAYER)
    {
        // charaobj must be given and must carry a SpriteTrail. The trail stays on from here until
        // the wait ends.
        charaobj.GetComponent<Trail2D.SpriteTrail>().enabled = true;

        GameObject fx = null;
        // Picks one prefab per fade effect. Values not listed fall back to _specialFadefxPrefab.
        // An unset prefab leaves fx null, and the particle step is skipped.
        switch (eFADEEFFECT)
        {
            case MAGIC.EFADEEFFECT.NOMAL:
                if (_specialNormalfxPrefab != null)
                {
                    fx = Instantiate(_specialNormalfxPrefab);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_FIRE:
                if (_specialFadefxPrefab_FIRE != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_FIRE);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_ICE:
                if (_specialFadefxPrefab_ICE != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_ICE);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_STAR:
                if (_specialFadefxPrefab_STAR != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_STAR);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_WATER:
                if (_specialFadefxPrefab_WATER != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_WATER);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_WIND:
                if (_specialFadefxPrefab_WIND != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_WIND);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_SOWRD:
                if (_specialFadefxPrefab_SOWRD != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_SOWRD);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_THUNDER:
                if (_specialFadefxPrefab_THUNDER != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_THUNDER);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_TAKEOVER:
                if (_specialFadefxPrefab_TAKEOVER != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_TAKEOVER);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_IRON:
                if (_specialFadefxPrefab_IRON != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_IRON);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_CRUSH:
                if (_specialFadefxPrefab_CRUSH != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_CRUSH);
                }
                break;
            // 光の狂戦士
            case MAGIC.EFADEEFFECT.SPECIAL_LIGHT:
                if (_specialFadefxPrefab_LIGHT != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_LIGHT);
                }
                break;
            // ミマの秘術用
            case MAGIC.EFADEEFFECT.SPECIAL_ENEMY:
                if (_specialFadefxPrefab_ENEMY != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_ENEMY);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_ENEMY_Daiagonal:
                if (_specialFadefxPrefab_ENEMY_D != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_ENEMY_D);
                }
                break;
            case MAGIC.EFADEEFFECT.SPECIAL_ENEMY_Lav:
                if (_specialFadefxPrefab_ENEMY_Lav != null)
                {
                    fx = Instantiate(_specialFadefxPrefab_ENEMY_Lav);
                }
                break;
            default:
                if (_specialFadefxPrefab != null)
                {
                    fx = Instantiate(_specialFadefxPrefab);
                }
                break;
        }

        if (fx != null)
        {
            fx.transform.SetParent(GameManager.Ins._canvasSub.transform);
            fx.transform.localPosition = Vector3.zero;

            fx.GetComponent<ParticleSystem>().Play();
        }

        // The floor and wall colors are saved before the tweens start, so they can be put back
        // after the wait.
        Color backUpFloorColor = this._backGroundFloor.GetComponent<Image>().color;
        Color backUpWallColor = this._backGroundWall.GetComponent<Image>().color;

        _backGroundFloor.GetComponent<Image>().DOColor(new Color(0.4f, 0.4f, 0.4f, 1), 0.2f);
        _backGroundWall.GetComponent<Image>().DOColor(new Color(0.4f, 0.4f, 0.4f, 1), 0.2f);
        float bkalpha = 0;
        // On a player's skill, party members other than the caster go grey unless ALL is set.
        // Living enemies other than ENEMYSEQ are darkened to 0.2 unless ALLENEMY is set. A forced
        // party or self target darkens every living enemy.
        if (eCHARATYPE == ECHARATYPE.PLAYER)
        {
            foreach (var c in BCHARs.Where(c => (ALL == false && c.GetComponent<BattleActionManager>().charaData.SEQ != SEQ)))
                c.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, 1);

            foreach (var e in BCHARENEMYs)
            {
                // The current alpha is kept so a dying enemy's fade-out is not undone by the tint.
                bkalpha = e.GetComponent<SpriteRenderer>().color.a;
                /*一部がターゲットで他の敵は生存状態*/
                if ((ALLENEMY == false && e.GetComponent<BattleActionManager>().charaData.SEQ != ENEMYSEQ && e.GetComponent<BattleActionManager>().charaData.DeathFlg == false))
                    e.GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.2f, 0.2f, bkalpha);

                if (eFORCETARGET == MAGIC.EFORCETARGET.FORCEPARTYTARGET || eFORCETARGET == MAGIC.EFORCETARGET.FORCESELFTARGET)
                {
                    if (e.GetComponent<BattleActionManager>().charaData.DeathFlg == false)
                        e.GetComponent<SpriteRenderer>().color = new Color(0.2f, 0.2f, 0.2f, bkalpha);
                }
            }

        }
        else
        {
            // On an enemy's skill, every enemy except the one with SEQ goes grey unless ALL is
            // set, keeping its current alpha.
            foreach (var c in BCHARENEMYs)
            {
                bkalpha = c.GetComponent<SpriteRenderer>().color.a;
                if (ALL == false && c.GetComponent<BattleActionManager>().charaData.SEQ != SEQ)
                    c.GetComponent<SpriteRenderer>().color = new Color(0.5f, 0.5f, 0.5f, bkalpha);
            }
            Debug.Log("@ターゲット:" + ENEMYSEQ);
            foreach (var c in BCHARs)
            {
                if (ALLENEMY == false && c.GetComponent<BattleActionManager>().charaData.SEQ != ENEMYSEQ && c.GetComponent<BattleActionManager>().charaData.DeathFlg == false)
                    Debug.Log("@ターゲットじゃないから暗転:" + c.GetComponent<BattleActionManager>().charaData.PlayerData.eCHARAID);

                if (eFORCETARGET == MAGIC.EFORCETARGET.FORCEPARTYTARGET || eFORCETARGET == MAGIC.EFORCETARGET.FORCESELFTARGET)
                {

                    if (c.GetComponent<BattleActionManager>().charaData.DeathFlg == false)
                    {
                        Debug.Log("@敵向け全暗転");
                    }
                }
            }
        }

        // Everything below undoes the setup after the wait: the trail is switched off, the
        // background colors are tweened back, and the effect is destroyed.
        yield return new WaitForSeconds(wait);
        charaobj.GetComponent<Trail2D.SpriteTrail>().enabled = false;

        _backGroundFloor.GetComponent<Image>().DOColor(backUpFloorColor, 0.2f);
        _backGroundWall.GetComponent<Image>().DOColor(backUpWallColor, 0.2f);

        Destroy(fx);
        Debug.Log("@全戻し");
        // Party sprites are set back to full white. Only living enemies are restored, keeping
        // their alpha, so dead enemies stay as Fade left them.
        BCHARs.ForEach(c => { c.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f); });
        BCHARENEMYs.ForEach(e =>
        {
            bkalpha = e.GetComponent<SpriteRenderer>().color.a;
            if (e.GetComponent<BattleActionManager>().charaData.DeathFlg == false)
                e.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, bkalpha);
        });

    }

    /// <summary>
    /// 負け
    /// </summary>
    public void Lose()
    {
        // Defeat clean-up: release the input block, set the resume type to dungeon, remove the
        // gauges and the command UI, and turn off the lantern ability if it was available.
        Common.EventSystemCheckerManager.Ins.SetInhibit(false);
        _saveData.eRESUME_TYPE = ERESUME_TYPE.DUNGEON;
        RashGugeDestrosy();

        if(_bUiBattleCommand != null) Destroy(_bUiBattleCommand);
        SingletonMonoBehaviour<UtilityManager>.Ins.AwayPointerMain();
        if (SingletonMonoBehaviour<UtilityManager>.Ins.CheckLanternAbility())
            SingletonMonoBehaviour<BDUILantanManager>.Ins.LantanAbilityEnable(false);



        _loseFlg = true;

        // Picks the bool overload with winflg false: scale 0.1 for 0.2 scaled seconds, about 2 s
        // real. This is skipped if another slowdown is running.
        StartCoroutine(WaitSlow(false));

        // Re-enables raycasts and interaction on the battle UI, which may have been blocked during
        // turns.
        BDUIManager.Ins.GetComponent<CanvasGroup>().interactable = true;
        BDUIManager.Ins.GetComponent<CanvasGroup>().blocksRaycasts = true;

        _waveCounter.GetComponent<BUIWaveCountManager>().InitCounter();
        _hitCounter.GetComponent<BUIHitCounterManager>().InitCounter();

        BDUIManager.Ins.GetUIObject(EUIOBJ.ITEM).GetComponent<BDUIItemManager>().CloseItemBag();

        // Clears block value, guard magic and guard flag on every party member, and refreshes the
        // block icon.
        this.BCHARs.ForEach(C =>
        {
            C.GetComponent<BattleActionManager>().charaData.blockPrm.BlockValue = 0;
            C.GetComponent<BattleActionManager>().BCUIStatus.GetComponent<BDUIStatusManager>().UpdateBlockIcon();
            C.GetComponent<BattleActionManager>().charaData.GuardMagic.initializeGuardMagic();
            C.GetComponent<BattleActionManager>().charaData.GuardFlg = false;
        }
        );

        CommonBattleEnd();


        Debug.Log("PTメンバ全滅");

        SingletonMonoBehaviour<AudioManager>.Ins.StopBGM();
        // LoseWait finishes the defeat sequence after CommonBattleEnd has run and the BGM has
        // stopped.
        StartCoroutine(LoseWait());
    }
    /// <summary>
    /// Dead or turn-skipped members show the "cost done" face color; all others get the default
    /// alpha.
    /// </summary>
    void FaceColorReset()
    {
        foreach (GameObject charL in BCHARs)
        {
            var charobj = GetBattleActionManager(charL);
            if (charobj.charaData.DeathFlg == true || charobj.charaData.TurnSkipFlg == true)
                charobj.BCUIStatus.GetComponent<BDUIStatusManager>().FaceColorChange(_systemVariableMaster.SystemColor.SystemColorCostDone);
            else
                charobj.BCUIStatus.GetComponent<BDUIStatusManager>().FaceColorChange(_systemVariableMaster.SystemColor.SystemAlphaDefult);
        }
    }
    /// <summary>
    /// Sets every party face to the default, whatever each member's state.
    /// </summary>
    void FaceColorResetFoce()
    {
        foreach (GameObject charL in BCHARs)
        {
            var charobj = GetBattleActionManager(charL);
            charobj.BCUIStatus.GetComponent<BDUIStatusManager>().FaceColorChange(_systemVariableMaster.SystemColor.SystemAlphaDefult);
        }
    }
    /*敗北時の処理*/
    public IEnumerator LoseWait()
    {
        // Removes every listener from the navi open button so it does nothing during the defeat
        // sequence.
        GetObjButton(_bDUINavigate.GetComponent<BDUINavigateManager>().GetOpenNaviButtonObject()).onClick.RemoveAllListeners();


        SingletonMonoBehaviour<UtilityManager>.Ins.DungeonScreenControl(false, EUIOBJ.NONE);
        yield return new WaitForSeconds(1.0f);
        // Only wave-count battles or result-skip battles show the quest-failure cut-in. They then
        // hold it for 3 s before clearing the text, for about 4 s in all, against 2 s otherwise.
        // These waits use scaled time, so the slowdown started in Lose can stretch the first one.
        if (_battleManager_In.BattleWaveCountFlg || _battleManager_In.ResultSkip)
        {
            SingletonMonoBehaviour<UtilityManager>.Ins.SetCutinFailureText(ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_E_QUEST_FAILURE.ToString(), false);//E_QUEST_FAILURE
        }

        SingletonMonoBehaviour<AudioManager>.Ins.PlayBGM(AUDIO.EBGM.LOSE, true);

        if (_battleManager_In.BattleWaveCountFlg || _battleManager_In.ResultSkip)
        {
            yield return new WaitForSeconds(3.0f);
            SingletonMonoBehaviour<UtilityManager>.Ins.AwayText();
        }
        else
            yield return new WaitForSeconds(1.0f);
        CloseBattleScreen(_battleManager_In, GameManager.EBUTTLE_RESULT.LOSE);


    }

    /// <summary>
    /// Fills the SYSTEM_WAVE_COUNT format with WaveCount + offset. For example, WaveCount 2 with
    /// offset 1 gives VALUE "3".
    /// </summary>
    public string GetNextWaveText(int offset = 0)
    {
        StringConv conv = new StringConv();
        conv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_WAVE_COUNT);

        conv.VALUE = (TempBattleData.WaveCount + offset).ToString();
        return SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(conv);
    }
    /// <summary>
    /// Announces the following wave, the current count plus one, then waits WaveDelayTime.
    /// </summary>
    IEnumerator EffectNextWave()
    {
        string tempstr = GetNextWaveText(1);
        Cutin(ECUTINTEXTTIMING.WAVECOUT, tempstr);

        yield return new WaitForSeconds(_battleManagerVariable.WaveDelayTime);

    }

    /// <summary>
    /// Announces the current wave and starts SelectAction only after WaveCounterDelayTime, so input
    /// begins after the cut-in.
    /// </summary>
    IEnumerator StartWaveCount()
    {
        string tempstr = GetNextWaveText(0);
        Cutin(ECUTINTEXTTIMING.WAVECOUT, tempstr);

        yield return new WaitForSeconds(_battleManagerVariable.WaveCounterDelayTime);

        StartCoroutine(SelectAction());
    }

    /// <summary>
    /// Clears the parallax layers, then destroys each spawned background object and nulls its entry
    /// before emptying the list.
    /// </summary>
    private void BGClear()
    {
        _scrollBackPanel.GetComponent<ParallaxBackgroundManager>().ClaerBG();


        foreach (CUT.ObjList objl in _bGOBJLISTs)
        {
            if (objl.OBJ != null)
            {
                Destroy(objl.OBJ);
                objl.OBJ = null;
            }
        }
        _bGOBJLISTs.Clear();
    }

    /// <summary>
    /// The battle-in fade starts first. The old background is cleared before each BattleBGs
    /// behavior is played, so the new objects are not destroyed. The dungeon ID must exist in the
    /// master: Find returns null otherwise, and reading BattleBGs from null throws.
    /// </summary>
    IEnumerator BGChange(DUN.EDUNGEONID eDUNGEONID)
    {
        StartFade(FadeManager.EFADETYPE.BATTLEIN);

        Dungeon tempdun = _dungeonMaster.DGs.Find(dg => dg.ID == eDUNGEONID);

        BGClear();

        foreach (Behavior tempbehavior in tempdun.BattleBGs)
        {
            PlayCut(tempbehavior);
        }

        yield return new WaitForSeconds(_battleManagerVariable.BGDelayTime);

    }
}
