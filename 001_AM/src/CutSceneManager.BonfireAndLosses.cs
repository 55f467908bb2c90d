/*
 * Runs the cutscene side of bonfire rests and event penalties: screen fades, party healing,
 * bonfire light toggling, opening the magic selection screen, and taking max HP, HP, items or
 * lacrima. Each penalty and heal first builds a localized message from a StringConv and shows it
 * in a dialog with the scene UI raised by SubScreenInitialize(true). When that dialog ends, its
 * EndEvent_UI lowers the UI again and calls a matching ...End method. That method changes
 * _saveData, plays the status or lacrima panel effect, clears BehaviorWait and calls NextBehavior
 * so the cutscene moves on. The saved party data, the BDUI managers and BehaviorWait are shared
 * across all of these steps.
 */
using SYS;
using ITEM;
using CHAR;
using AUDIO;
using DIFF;
using CUT;
using CAM;
using COMDATA;
using System.Linq;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using CUTOBJ;

public partial class CutSceneManager : MonoBehaviour
{
    /// <summary>
    /// Coroutine that closes the two letterbox bars, holds for `wait` seconds, then opens them.
    /// DOLocalMove only starts a 0.1 s tween and does not block, so the pause comes from the
    /// WaitForSeconds alone. A caller must yield on this coroutine to wait for the hold. The
    /// closing tweens are still running when the coroutine returns.
    /// </summary>
    public IEnumerator NomalFade( float wait = 0.2f )
    {
        // Bars move in to y = 500 (top) and y = -850 (bottom), easing out; they leave to ±2026,
        // easing in.
        _NomalFadeUp.transform.DOLocalMove( new Vector3( 0f, 500f, 0f ), 0.1f ).SetEase( Ease.OutCirc );
        _NomalFadeDown.transform.DOLocalMove( new Vector3( 0f, -850f, 0f ), 0.1f ).SetEase( Ease.OutCirc );

        yield return new WaitForSeconds( wait );

        _NomalFadeUp.transform.DOLocalMove( new Vector3( 0f, 2026f, 0f ), 0.1f ).SetEase( Ease.InCirc );
        _NomalFadeDown.transform.DOLocalMove( new Vector3( 0f, -2026f, 0f ), 0.1f ).SetEase( Ease.InCirc );

    }

    /// <summary>
    /// Coroutine that highlights one party member and one enemy during a special action and dims
    /// everyone else. SEQ and ENEMYSEQ pick who stays lit. ALL or ALLENEMY turns off dimming for
    /// that side. FORCETARGETPT can force every living enemy to be darkened.
    /// </summary>
    public IEnumerator SpecialFade( int SEQ, int ENEMYSEQ, bool ALL = false, bool ALLENEMY = false, float wait = 1f
        ,MAGIC.EFORCETARGET FORCETARGETPT = MAGIC.EFORCETARGET.NONE
    )
    {
        _SpecialFadefx.GetComponent<ParticleSystem>().Play();

        _NomalFadeUp.transform.DOLocalMove( new Vector3( 0f, 500f, 0f ), 0.1f ).SetEase( Ease.OutCirc );
        _NomalFadeDown.transform.DOLocalMove( new Vector3( 0f, -850f, 0f ), 0.1f ).SetEase( Ease.OutCirc );

        BCHARs.ForEach( c =>
        {
            // Non-focused party members become half-grey and half-transparent, unlike enemies,
            // which become opaque and nearly black.
            if( !ALL && c.GetComponent<CutSceneActionManager>().charaData.SEQ != SEQ )
            {
                c.GetComponent<SpriteRenderer>().color = new Color( 0.5f, 0.5f, 0.5f, 0.5f );
            }

        } );

        BCHARENEMYs.ForEach( e =>
        {
            // Dead enemies are skipped so their current sprite colour is left as it is.
            if( !ALLENEMY && e.GetComponent<CutSceneActionManager>().charaData.SEQ != ENEMYSEQ && e.GetComponent<CutSceneActionManager>().charaData.DeathFlg == false )
            {
                e.GetComponent<SpriteRenderer>().color = new Color( 0.2f, 0.2f, 0.2f, 1f );
            }

            switch( FORCETARGETPT )
            {
                // For party-targeted or self-targeted magic, every living enemy is darkened, even
                // the ENEMYSEQ one and even when ALLENEMY is true. For example, with ALLENEMY =
                // true and FORCESELFTARGET, all living enemies still turn dark.
                case MAGIC.EFORCETARGET.FORCEPARTYTARGET:
                case MAGIC.EFORCETARGET.FORCESELFTARGET:

                    if( e.GetComponent<CutSceneActionManager>().charaData.DeathFlg == false )
                    {
                        e.GetComponent<SpriteRenderer>().color = new Color( 0.2f, 0.2f, 0.2f, 1f );
                    }
                    break;

            }
        } );

        yield return new WaitForSeconds( wait );

        // The fade-out tweens here last 0.15 s, slightly longer than NomalFade's 0.1 s.
        _SpecialFadefx.GetComponent<ParticleSystem>().Stop();

        _NomalFadeUp.transform.DOLocalMove( new Vector3( 0f, 2026f, 0f ), 0.15f ).SetEase( Ease.InCirc );
        _NomalFadeDown.transform.DOLocalMove( new Vector3( 0f, -2026f, 0f ), 0.15f ).SetEase( Ease.InCirc );
        // Every party sprite is reset to white, including ones that were never dimmed.
        BCHARs.ForEach( c =>
        {
            c.GetComponent<SpriteRenderer>().color = new Color( 1f, 1f, 1f, 1f );
        } );

        BCHARENEMYs.ForEach( e =>
        {
            // Only living enemies are reset, so a dead enemy keeps whatever colour it had when the
            // fade began.
            if( e.GetComponent<CutSceneActionManager>().charaData.DeathFlg == false )
            {
                e.GetComponent<SpriteRenderer>().color = new Color( 1f, 1f, 1f, 1f );
            }

        } );
    }

    /// <summary>
    /// HP回復（回復方法は聖域と同じ）
    /// </summary>
    private void PlayerHeal( float healrate, bool EffectFlg )
    {
        // DeathFlg is cleared before healing, so dead members are revived and healed in the same
        // pass. GetHealValue gets the rate plus current and max HP, and its result is added to
        // currentHp with no clamp here.
        _saveData.charaDatas.ForEach( C =>
        {
            C.DeathFlg = false;

            var healvalue = SingletonMonoBehaviour<UtilityManager>.Ins.GetHealValue( false, healrate, C.currentHp, C.Hp );

            C.currentHp += healvalue;

        } );

        // EffectFlg = false applies the heal silently, with no sound or volume effect.
        if( EffectFlg )
        {
            //回復SE
            SingletonMonoBehaviour<AudioManager>.Ins.PlaySE( ESE.REST_HEAL, true, 0, 1f );

            //HealVolume
            StartCoroutine( CoVolume( _screenCutVariable.HEAL_VOLUMEPARMS, _screenCutVariable.HEAL_VOLUM_DURATION ) );
        }

    }

    /// <summary>
    /// Looks up the bonfire scene object by object-type ID at index 0. Its animator gets the "stop"
    /// and then "fade" triggers, and its light and powder child objects are turned off.
    /// BonfireIgnition reverses this with a single "start" trigger and turns both children back on.
    /// </summary>
    private void BonfireExtinguishing()
    {
        var Key = new ID_DATA();
        Key.OBJIDTYPE = EOBJIDTYPE.OBJECT;
        Key.OBJID = EOBJID.BORNFIRE;

        var fire = GetObj( Key, 0 );

        fire.GetComponent<Animator>().SetTrigger( "stop" );
        fire.GetComponent<Animator>().SetTrigger( "fade" );

        fire.FindChildObject( "Point Light 2D" ).SetActive( false );
        fire.FindChildObject( "fx_powder" ).SetActive( false );

    }
    private void BonfireIgnition()
    {
        var Key = new ID_DATA();
        Key.OBJIDTYPE = EOBJIDTYPE.OBJECT;
        Key.OBJID = EOBJID.BORNFIRE;

        var fire = GetObj( Key, 0 );

        fire.GetComponent<Animator>().SetTrigger( "start" );

        fire.FindChildObject( "Point Light 2D" ).SetActive( true );
        fire.FindChildObject( "fx_powder" ).SetActive( true );

    }
    /// <summary>
    /// マジック選択画面を呼ぶ
    /// カットシーンで呼ぶ時はこちらから呼ぶ
    /// </summary>
    private void OpenMagicSelectScreen( MAGICSELECT.ESELECTMAGICMODE eSELECTMAGICMODE, Behavior behavior = null )
    {
        // The selection is opened with no cost: cost type NONE and zero CostNum and Value.
        var enhanceData = new MAGICSELECT.EnhanceData();
        var EndEventUI = new UnityEvent();

        //シーン上のUI再表示
        EndEventUI.AddListener( () => { SubScreenInitialize( false, ESCREENCUT.NONE ); } );
        // UnityEvent listeners run in the order they are added, so the scene UI is lowered before
        // SelectMagicEnd runs.
        EndEventUI.AddListener( () => { SelectMagicEnd(); } );

        //シーン上のUI表示
        SubScreenInitialize( true, ESCREENCUT.NONE );

        enhanceData.eCOSTTYPE = MAGICSELECT.ECOSTTYPE.NONE;
        enhanceData.CostNum = 0;
        enhanceData.Value = 0;

        DisplayBDUi( EUIOBJ.LACRIMA );

        // EndEvent is a new, empty event here, so nothing extra happens on confirm; all follow-up
        // work goes through EndEvent_UI.
        var magicSelectManager_In = new MAGICSELECT.MagicSelectManager_In
        {
            eSELECTMAGICMODE = eSELECTMAGICMODE,
            EndEvent = new UnityEvent(),
            EndEvent_UI = EndEventUI,
            enhanceData = enhanceData
        };

        // Without a behavior, the sub-mode, rarity and magic type filters keep their defaults.
        if( behavior != null )
        {
            magicSelectManager_In.eSELECTMAGICMODE_SUB = behavior.eSELECTMAGICMODE_SUB;
            magicSelectManager_In.eRARITY = behavior.eRARITY;
            magicSelectManager_In.eMAGICTYPE = behavior.eMAGICTYPE;
        }

        // In SINGULA mode each configured bonfire singular entry is copied into a new Singular.
        // The list handed to the selection screen therefore holds new objects built from the
        // system parameters.
        if( eSELECTMAGICMODE == MAGICSELECT.ESELECTMAGICMODE.SINGULA )
        {
            magicSelectManager_In.Singulars = new List<Singular>();
            foreach( var item in _systemVariableMaster.SystemPrm.BornFierSingulars )
            {
                var singular = new Singular
                {
                    eSINGULAR = item.eSINGULAR,                    
                    Prob = item.Prob,
                    MaxExValue = item.MaxExValue,
                    MinExValue = item.MinExValue
                };

                magicSelectManager_In.Singulars.Add( singular );
            }
        }

        SingletonMonoBehaviour<GameManager>.Ins.OpenSelectMagicScreen( magicSelectManager_In );


    }

    /// <summary>
    /// Moves the UI pointer onto the given button and plays the select sound; the pointer call's
    /// numeric and boolean arguments are passed through unchanged.
    /// </summary>
    private void onSelectButton( GameObject button )
    {
        SingletonMonoBehaviour<UtilityManager>.Ins.SetPointer( button, 20f, 20f, false, false, false, false, true );
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE( ESE.SELECT, false, 0, 1f );
    }

    /// <summary>
    /// 焚火からマジック選択画面を呼ぶ
    /// </summary>
    private void OpenMagicSelectScreenBonfier( MAGICSELECT.ESELECTMAGICMODE eSELECTMAGICMODE )
    {
        // The confirm sound plays before the cost check, so it is heard even when the method
        // returns early.
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE( ESE.OK, true, 0, 1f );

        // With no remaining SelectCost (zero or negative), the selection screen is not opened and
        // the item panel stays usable.
        if( _saveData.currentDungeon.SelectCost <= 0 )
        {
            return;
        }

        // The item panel stops taking input and raycasts while selection is open. Only CancelEvent
        // turns them back on.
        _bDUiItem.GetComponent<CanvasGroup>().interactable = false;
        _bDUiItem.GetComponent<CanvasGroup>().blocksRaycasts = false;

        var enhanceData = new MAGICSELECT.EnhanceData();
        var EndEventUI = new UnityEvent();
        var EndEvent = new UnityEvent();
        var CancelEvent = new UnityEvent();

        EndEventUI.AddListener( () => { SelectMagicEnd(); } );

        // Confirming a choice first charges the bonfire cost and then runs TouchClose, in that
        // order.
        EndEvent.AddListener( () => { BonFireCost(); } );
        EndEvent.AddListener( () => { TouchClose(); } );

        // On cancel the item panel is unlocked again, and a listener is added to EndEventUI so the
        // bonfire UI is lowered when EndEventUI is next invoked.
        CancelEvent.AddListener( () =>
        {
            _bDUiItem.GetComponent<CanvasGroup>().interactable = true;
            _bDUiItem.GetComponent<CanvasGroup>().blocksRaycasts = true;

            //シーン上のUI再表示
            EndEventUI.AddListener( () => { SubScreenInitialize( false, ESCREENCUT.BONFIRE ); } );
        } );

        //シーン上のUI表示
        SubScreenInitialize( true, ESCREENCUT.BONFIRE );

        DisplayBDUi( EUIOBJ.LACRIMA );

        enhanceData.eCOSTTYPE = MAGICSELECT.ECOSTTYPE.NONE;
        enhanceData.CostNum = 0;
        enhanceData.Value = 0;

        var magicSelectManager_In = new MAGICSELECT.MagicSelectManager_In
        {
            eSELECTMAGICMODE = eSELECTMAGICMODE,
            EndEvent = EndEvent,
            EndEvent_UI = EndEventUI,
            CancelEvent = CancelEvent,
            enhanceData = enhanceData
        };

        // Same singular copy as in OpenMagicSelectScreen.
        if( eSELECTMAGICMODE == MAGICSELECT.ESELECTMAGICMODE.SINGULA )
        {
            magicSelectManager_In.Singulars = new List<Singular>();
            foreach( var item in _systemVariableMaster.SystemPrm.BornFierSingulars )
            {
                var singular = new Singular
                {
                    eSINGULAR = item.eSINGULAR,
                    Prob = item.Prob,
                    MaxExValue = item.MaxExValue,
                    MinExValue = item.MinExValue
                };

                magicSelectManager_In.Singulars.Add( singular );
            }
        }

        SingletonMonoBehaviour<GameManager>.Ins.OpenSelectMagicScreen( magicSelectManager_In );
    }

    /// <summary>
    /// 最大HP減少
    /// </summary>
    private void LostMAXHP( Behavior behavior )
    {
        // Max HP loss is a fraction of the main character's max Hp, rounded down. For example, Hp
        // 55 × 0.1 = 5.5 gives 5. The value is fixed now and passed to LostMAXHPEnd, which applies
        // it after the dialog closes.
        int lostmaxhp = (int)Mathf.Floor( _saveData.GetMainCharaData().Hp * behavior.LOST_MAXHP_VALUE );

        var EndEvent = new UnityEvent();
        var EndEvent_UI = new UnityEvent();

        //シーン上のUI再表示
        EndEvent_UI.AddListener( () => { SubScreenInitialize( false, ESCREENCUT.NONE ); } );
        // Save data is changed only when the dialog's UI event fires, after the message has been
        // read.
        EndEvent_UI.AddListener( () => { LostMAXHPEnd( lostmaxhp ); } );

        var convA = new StringConv
        {
            format = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString( ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOST_MAXHP ),
            CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString_N( ESTRINGTABLE.INPUT, _saveData.GetMainCharaData().PlayerData.eCHARAID.ToString() ),
            VALUE = lostmaxhp.ToString()
        };

        var message = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv( convA, false );

        //シーン上のUI表示
        SubScreenInitialize( true, ESCREENCUT.NONE );

        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog( message,
            EndEvent, false, EndEvent_UI, null, true );
    }

    /// <summary>
    /// 最大HP減少＆最大MP増加
    /// </summary>
    private void LostMAXHP_GETMP( Behavior behavior )
    {
        // The message shows only the HP loss. The MP gain (GET_MAXMP_VALUE) is read when the
        // dialog ends and is applied in LostMAXHP_GETMPEnd.
        int lostmaxhp = (int)Mathf.Floor( _saveData.GetMainCharaData().Hp * behavior.LOST_MAXHP_VALUE );

        var EndEvent = new UnityEvent();
        var EndEvent_UI = new UnityEvent();

        //シーン上のUI再表示
        EndEvent_UI.AddListener( () => { SubScreenInitialize( false, ESCREENCUT.NONE ); } );
        EndEvent_UI.AddListener( () => { LostMAXHP_GETMPEnd( lostmaxhp, behavior.GET_MAXMP_VALUE ); } );

        var convA = new StringConv
        {
            format = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString( ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LOST_MAXHP_GETMAXMP ),
            CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString_N( ESTRINGTABLE.INPUT, _saveData.GetMainCharaData().PlayerData.eCHARAID.ToString() ),
            VALUE = lostmaxhp.ToString()
        };

        var message = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv( convA, false );

        //シーン上のUI表示
        SubScreenInitialize( true, ESCREENCUT.NONE );

        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog( message,
            EndEvent, false, EndEvent_UI, null, true );
    }

    /// <summary>
    /// ソロ使用時のHP消費
    /// </summary>
    private void LostHP_SOLO( float val = 0.2f )
    {
        Debug.Log( "=> Call LostHP_SOLO" );

        // If the main character is already dead, no HP is taken and no dialog opens. The status
        // panel is shown and BehaviorWait is cleared here, without calling NextBehavior.
        if( _saveData.GetMainCharaData().DeathFlg == true )
        {
            Debug.Log( "LostHP_SOLO Main Chara Death" );

            DisplayBDUi( EUIOBJ.CHARASTATUS );
            BehaviorWait = false;
            return;
        }

        // Damage is the set share of current HP, rounded to 0 decimals with midpoints away from
        // zero. For example, 25 × 0.1 = 2.5 gives 3, and 37 × 0.2 = 7.4 gives 7.
        int damage = (int)Float_Ex.Round( _saveData.GetMainCharaData().currentHp * val, 0, System.MidpointRounding.AwayFromZero );

        //最低体力は1
        if( _saveData.GetMainCharaData().currentHp - damage <= 0 )
        {
            damage = _saveData.GetMainCharaData().currentHp - 1;
        }

        var EndEvent = new UnityEvent();
        var EndEvent_UI = new UnityEvent();

        //シーン上のUI再表示
        EndEvent_UI.AddListener( () => { SubScreenInitialize( false, ESCREENCUT.NONE ); } );

        var convA = new StringConv
        {
            //左人差し指が{0}のHPを{1}Pt失った...
            format = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString( ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HP_LOST ),
            CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString_N( ESTRINGTABLE.INPUT, _saveData.GetMainCharaData().PlayerData.eCHARAID.ToString() ),
            VALUE = damage.ToString()
        };

        // The damage computed above is captured by the closure, so LostHPEnd subtracts exactly the
        // amount shown in the message.
        EndEvent_UI.AddListener( () => { LostHPEnd( damage ); } );

        var message = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv( convA );

        //シーン上のUI表示
        SubScreenInitialize( flg: true );

        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog( message,
            EndEvent, false, EndEvent_UI, null, true );
    }
    /// <summary>
    /// HP消費
    /// </summary>
    private void LostHP( float val = 0.2f )
    {

        // Same rounding and keep-1-HP cap as LostHP_SOLO, but with no dead-character check first.
        int damage = (int)Float_Ex.Round( _saveData.GetMainCharaData().currentHp * val, 0, System.MidpointRounding.AwayFromZero );

        //最低体力は1
        if( _saveData.GetMainCharaData().currentHp - damage <= 0 )
        {
            damage = _saveData.GetMainCharaData().currentHp - 1;
        }

        var EndEvent = new UnityEvent();
        var EndEvent_UI = new UnityEvent();

        //シーン上のUI再表示
        EndEvent_UI.AddListener( () => { SubScreenInitialize( false, ESCREENCUT.NONE ); } );

        var convA = new StringConv();

        // With more than one party member, the message has no number: each living member's loss is
        // worked out from `val` in LostHPperEnd. The damage computed above is used only in the
        // single-member branch.
        if( _saveData.charaDatas.Count > 1 )
        {
            convA.format = SingletonMonoBehaviour<UtilityManager>.Ins
                .GetString( ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HP_LOST_ALL  );

            convA.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString_N( ESTRINGTABLE.INPUT, _saveData.GetMainCharaData().PlayerData.eCHARAID.ToString() );

            EndEvent_UI.AddListener( () => { LostHPperEnd( val ); } );
        }
        else
        {
            convA.format = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString( ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HP_LOST );

            convA.CHARA_NAME = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString_N( ESTRINGTABLE.INPUT, _saveData.GetMainCharaData().PlayerData.eCHARAID.ToString() );
            convA.VALUE = damage.ToString();

            EndEvent_UI.AddListener( () => { LostHPEnd( damage ); } );
        }

        var message = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv( convA );

        //シーン上のUI表示
        SubScreenInitialize( flg: true );

        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog( message,
            EndEvent, false, EndEvent_UI, null, true );
    }


    /// <summary>
    /// アイテムをランダムで一個消費
    /// </summary>
    private void LostItem()
    {     
        // Picks a random index into the owned item list with CALBETECRandom.Range from 0 to the
        // item count.
        int rand = CALBETECRandom.Range( 0, _saveData.itemDatas.Count() );

        // The item is resolved and named before DropItem runs, so the name comes from the entry at
        // `rand` as it stood before the drop.
        ITEM.Item item = SingletonMonoBehaviour<GameManager>.Ins.itemMaster.Items.
            Find( im => im.ID == _saveData.itemDatas[ rand ].eITEMID );

        _bDUiItem.GetComponent<BDUIItemManager>().DropItem( rand );

        var name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N( ESTRINGTABLE.INPUT, item.ID.ToString() );


        var EndEvent = new UnityEvent();
        var EndEvent_UI = new UnityEvent();

        //シーン上のUI再表示
        EndEvent_UI.AddListener( () => { SubScreenInitialize( false, ESCREENCUT.NONE ); } );

        // Unlike the other penalties, there is no ...End step: the drop already happened above, so
        // the dialog's end only resumes the behavior chain through Next.
        EndEvent_UI.AddListener( () => { Next(); } );

        var convB = new StringConv
        {
            format = SingletonMonoBehaviour<UtilityManager>.Ins
                .GetString( ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ITEM_LOST ),

            ITEM_NAME = name
        };

        var message = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv( convB );

        //シーン上のUI表示
        SubScreenInitialize( flg: true );

        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog( message,
            EndEvent, false, EndEvent_UI, null, true );
    }

    /// <summary>
    /// 生命の原液を割合で消費
    /// </summary>
    private void LostLacrima( float val = 0.25f )
    {

        // The amount is a share of the first lacrima entry's Number, rounded with midpoints away
        // from zero. For example, 10 × 0.25 = 2.5 gives 3.
        int count = (int)Float_Ex.Round( _saveData.lacrimaDatas[ 0 ].Number * val, 0, System.MidpointRounding.AwayFromZero );

        var EndEvent = new UnityEvent();
        var EndEvent_UI = new UnityEvent();

        //シーン上のUI再表示
        EndEvent_UI.AddListener( () => { SubScreenInitialize( false, ESCREENCUT.NONE ); } );

        EndEvent_UI.AddListener( () => { LostLacrimaEnd( count ); } );

        var convA = new StringConv();

        // Stone and pedestal events word the loss as an offering (SYSTEM_LACRIMA_GIVE); every
        // other cutscene uses the plain loss text.
        switch( CUTDATA.ID )
        {

            case ECUTID.EVENT_STONE:
            case ECUTID.EVENT_DAIZA_R:
            case ECUTID.EVENT_DAIZA_G:
            case ECUTID.EVENT_DAIZA_P:
            case ECUTID.EVENT_DAIZA_Y:
                convA.format = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString( ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LACRIMA_GIVE );
                break;

            default:
                convA.format = SingletonMonoBehaviour<UtilityManager>.Ins.
                GetString( ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_LACRIMA_LOST );
                break;
        }

        convA.VALUE = count.ToString();

        var message = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv( convA );

        //シーン上のUI表示
        SubScreenInitialize( flg: true );

        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog( message,
            EndEvent, false, EndEvent_UI, null, true );
    }

    /// <summary>
    /// Lowers the main character's max Hp, then clamps current HP down to the new max, but only
    /// while the character is alive. A dead character's currentHp is left as is. Only the first
    /// status panel plays the HP-down effect.
    /// </summary>
    private void LostMAXHPEnd( int lost )
    {
        DisplayBDUi( EUIOBJ.CHARASTATUS );
        _saveData.GetMainCharaData().Hp -= lost;

        if( (_saveData.GetMainCharaData().currentHp > _saveData.GetMainCharaData().Hp) && _saveData.GetMainCharaData().DeathFlg == false )
        {
            _saveData.GetMainCharaData().currentHp = _saveData.GetMainCharaData().Hp;
        }

        _bDUIManager.GetBDUIStatusPrefabs()[ 0 ].GetComponent<BDUIStatusManager>().DownHp();
        BehaviorWait = false;
        NextBehavior();
    }

    /// <summary>
    /// Unlike LostMAXHPEnd, current HP is clamped to the new max without checking DeathFlg. The MP
    /// gain is then added to max Mp, current Mp and MpGain alike. For example, Mp 20, currentMp 5
    /// and a gain of 3 give 23, 8 and MpGain + 3.
    /// </summary>
    private void LostMAXHP_GETMPEnd( int lostmaxhp, int getmaxmp )
    {
        DisplayBDUi( EUIOBJ.CHARASTATUS );
        _saveData.GetMainCharaData().Hp -= lostmaxhp;

        if( (_saveData.GetMainCharaData().currentHp > _saveData.GetMainCharaData().Hp) )
        {
            _saveData.GetMainCharaData().currentHp = _saveData.GetMainCharaData().Hp;
        }

        _saveData.GetMainCharaData().Mp += getmaxmp;
        _saveData.GetMainCharaData().currentMp += getmaxmp;
        _saveData.GetMainCharaData().MpGain += getmaxmp;

        var s = _bDUIManager.GetBDUIStatusPrefabs();

        s[ 0 ].GetComponent<BDUIStatusManager>().DownHp();
        s[ 0 ].GetComponent<BDUIStatusManager>().GlowMp();
        BehaviorWait = false;
        NextBehavior();
    }
    /// <summary>
    /// Subtracts the damage fixed when the dialog was built. The keep-1-HP cap already applied
    /// there is not checked again here. Only the status panel whose CharaSEQ matches the main
    /// character plays the HP-down effect.
    /// </summary>
    private void LostHPEnd( int lost )
    {
        Debug.Log( $"=> Call LostHPEnd Hp {_saveData.GetMainCharaData().currentHp} lost {lost}" );

        DisplayBDUi( EUIOBJ.CHARASTATUS );
        _saveData.GetMainCharaData().currentHp -= lost;

        //メインキャラHPダウン演出
        _bDUIManager.GetBDUIStatusPrefabs().ForEach( s =>
        {
            if( s.GetComponent<BDUIStatusManager>().CharaSEQ == _saveData.GetMainCharaData().SEQ )
            {
                s.GetComponent<BDUIStatusManager>().DownHp();
            }
        } );

        BehaviorWait = false;
        NextBehavior();
    }

    /// <summary>
    /// Works out each living member's damage from their own current HP, with the same rounding and
    /// keep-1-HP cap. For example, currentHp 40 × 0.25 = 10 leaves 30. Dead members lose nothing,
    /// yet every status panel still plays the HP-down effect.
    /// </summary>
    private void LostHPperEnd( float late )
    {
        DisplayBDUi( EUIOBJ.CHARASTATUS );

        foreach( CHAR.CharaData charaData in _saveData.charaDatas )
        {
            if( charaData.DeathFlg == false )
            {
                int damage = (int)Float_Ex.Round( charaData.currentHp * late, 0, System.MidpointRounding.AwayFromZero );

                if( charaData.currentHp - damage <= 0 )
                {
                    damage = charaData.currentHp - 1;
                }

                charaData.currentHp -= damage;
            }
        }

        //全キャラHPダウン演出
        _bDUIManager.GetBDUIStatusPrefabs().ForEach( s =>
        {
            s.GetComponent<BDUIStatusManager>().DownHp();
        } );

        BehaviorWait = false;
        NextBehavior();
    }

    private void LostLacrimaEnd( int lost )
    {
        DisplayBDUi( EUIOBJ.LACRIMA );

        // The loss is sent as a negative Number for the LIFE lacrima together with
        // EFFECTTYPE.DECREMENT. The panel reference is fetched from BDUIManager again first and
        // stored in _bDUILacrimaManager.
        var lacrimaData = new LacrimaData
        {
            eLACRIMAID = LA.ELACRIMAID.LIFE,
            Number = -lost
        };

        _bDUILacrimaManager = SingletonMonoBehaviour<BDUIManager>.Ins.GetUIObject( EUIOBJ.LACRIMA ).GetComponent<BDUILacrimaManager>();

        _bDUILacrimaManager.GetLacrima( lacrimaData, EFFECTTYPE.DECREMENT );

        BehaviorWait = false;
        NextBehavior();
    }

    /// <summary>
    /// Applies the same revive-and-heal loop as PlayerHeal with its sound and volume effect. It
    /// also makes every status panel play the HP glow, then resumes the behavior chain.
    /// </summary>
    private void HealHPEnd( float healrate )
    {
        DisplayBDUi( EUIOBJ.CHARASTATUS );

        _saveData.charaDatas.ForEach( C =>
        {
            C.DeathFlg = false;

            var healvalue = SingletonMonoBehaviour<UtilityManager>.Ins.GetHealValue( false, healrate, C.currentHp, C.Hp );

            C.currentHp += healvalue;

        } );

        //回復SE
        SingletonMonoBehaviour<AudioManager>.Ins.PlaySE( ESE.REST_HEAL, true, 0, 1f );

        //HealVolume
        StartCoroutine( CoVolume( _screenCutVariable.HEAL_VOLUMEPARMS, _screenCutVariable.HEAL_VOLUM_DURATION ) );

        _bDUIManager.GetBDUIStatusPrefabs().ForEach( s =>
        {
            s.GetComponent<BDUIStatusManager>().GlowHp();
        } );

        BehaviorWait = false;
        NextBehavior();
    }

    /// <summary>
    /// HP回復
    /// </summary>
    private void HealHP( float healrate )
    {
        var EndEvent = new UnityEvent();
        var EndEvent_UI = new UnityEvent();

        EndEvent_UI.AddListener( () => { SubScreenInitialize( false, ESCREENCUT.NONE ); } );
        EndEvent_UI.AddListener( () => { HealHPEnd( healrate: healrate ); } );

        var convA = new StringConv();

        //回復量 {0}
        convA.format = SingletonMonoBehaviour<UtilityManager>.Ins
            .GetString( ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_HP_HEAL );

        // The rate is shown as a percentage string. For example, healrate 0.5 becomes "50%",
        // passed in VALUE_F rather than VALUE.
        convA.VALUE_F = ((healrate * 100f)).ToString() + "%";
        var message = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv( convA );

        //シーン上のUI表示
        SubScreenInitialize( flg: true );

        SingletonMonoBehaviour<UtilityManager>.Ins.AddEventListenerOnDialog( message,
            EndEvent, false, EndEvent_UI, null, true );
    }

    /// <summary>
    /// Resumes the behavior chain with no save data change. LostItem's dialog uses it as the end
    /// step.
    /// </summary>
    private void Next()
    {

        BehaviorWait = false;
        NextBehavior();

    }
}
