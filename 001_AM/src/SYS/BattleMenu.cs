/*
 * Inspector-filled battle settings: ScreenBattleVariable gathers one group per battle system:
 * manager timing and camera, character action effects, status and command prefabs, gauges, hit
 * counter, speech bubbles, battle messages, combo effects, the post-processing profile and gimmick
 * movement. The small TEXTINDEX classes each pair one enum value with a display string. Most
 * fields are serialized references or tuning numbers. ReadOnly fields show in the Odin inspector
 * but cannot be edited there, though they are still serialized.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Sirenix.OdinInspector;
using DG.Tweening;

namespace SYS
{
    /// <summary>
    /// The four TEXTINDEX classes share one shape: an enum key (magic type, element, crush, assist
    /// probability) plus its string.
    /// </summary>
    [System.Serializable]
    public class TEXTINDEX_MAGICTYPE
    {
        public MAGIC.EMAGICTYPE eMAGICTYPE;
        public string STR;
    }
    [System.Serializable]
    public class TEXTINDEX_ELEMENT
    {
        public COMDATA.EELEMENT eLEMENT;
        public string STR;
    }
    [System.Serializable]
    public class TEXTINDEX_ECRUSH
    {
        public COMDATA.ECRUSH eCRUSH;
        public string STR;
    }
    [System.Serializable]
    public class TEXTINDEX_ASSISTPROB
    {
        public MAGIC.EASSISTPROB eASSISTPROB;
        public string STR;
    }

    /// <summary>
    /// Root of the battle settings; each field is an independent group so one area can be retuned
    /// without touching the others.
    /// </summary>
    [System.Serializable]
    public class ScreenBattleVariable
    {
        public BattleManagerVariable battleManagerVariable;
        public BCHARA BCHARA;
        public BDUIEnemyStausDetailPrefab BDUIEnemyStausDetailPrefab;
        public BDUIStatusPrefab BDUIStatusPrefab;
        public BuffDebuffPrefab BuffDebuffPrefab;
        public BUICommandPrefab BUICommandPrefab;
        public BUIRashGaugePrefab BUIRashGaugePrefab;

        public BUIHitCounter BUIHitCounter;

        public Fukidashi Fukidashi;

        public MessageAssistAction MessageAssistAction;
        public MessageBattleAction MessageBattleAction;

        public MessageBattleActionEnemy MessageBattleActionEnemy;
        public MessageBattleInfo MessageBattleInfo;

        public ComboEffect ComboEffect;

        public UnityEngine.Rendering.VolumeProfile BattleProfile;

        public GimmickVarivable gimmickVarivable;
    }



    /// <summary>
    /// Per-command effect offset: a command ID paired with the position adjustment used for that
    /// command's effect.
    /// </summary>
    [System.Serializable]
    public class CommandFXAdjustPOS
    {
        public COMDATA.COMMANDID ID;
        public Vector3 POS;
    }


    [System.Serializable]
    public class GimmickVarivable
    {
        public Vector3 POS;
        /// <summary>
        /// Gimmick movement defaults: the Ease.InQuart curve and a 1.0 wait, moving toward POS.
        /// </summary>
        public Ease eASE = Ease.InQuart;
        public float WaitTime = 1.0f;

    }


    [System.Serializable]
    public class BattleManagerVariable
    {

        /// <summary>
        /// The header gives the sign rule: a positive value lengthens the run-in distance and
        /// speeds it up, a negative value shortens and slows it, and 0 leaves the base.
        /// </summary>
        [Header("start_1走り込み距離x軸の調整パラメータ(正の値で距離が遠く移動が早く、負の値で距離が短く移動が遅くなる)")]
        public float start_1_StartDistance_x;

        /// <summary>
        /// The fluctuation bounds below matter only when this flag is set; Min should not exceed
        /// Max.
        /// </summary>
        [Header("SPDによる行動順の揺らぎ有無フラグ)")]
        public bool ActionOrderFluctuationFlg;

        [Header("SPDによる行動順の揺らぎ上限)")]
        public float ActionOrderFluctuationMax;
        [Header("SPDによる行動順の揺らぎ下限)")]
        public float ActionOrderFluctuationMin;

        [Header("次のキャラのSelectActionが実行されときのカメラがフォーカスするまでの時間")]
        public float NextCharaFocusCameraDuration = 0.5f;

        [Header("WaveCounter演出待ち時間")]
        public float WaveCounterDelayTime = 0.5f;
        [Header("WAVEとWAV Eの間の待ち時間演出待ち時間")]
        public float WaveDelayTime = 0.5f;

        [Header("背景変更待ち時間")]
        public float BGDelayTime = 0.5f;

        [Header("星霊王のカメラ")]
        public Vector3 PosKingCamera = new Vector3(-80f, 160f, -80f);
        [Header("背景変更待ち時間")]
        public float ZoomKing = 300.0f;
        [Header("背景変更待ち時間")]
        public float ZoomKingDuration = 0.3f;
    }

    [System.Serializable]
    public class BCHARA
    {
        /// <summary>
        /// Single wrapper holding the action manager settings for battle characters.
        /// </summary>
        public BattleActionManagerVariable BattleActionManagerVariable;
    }

    [System.Serializable]
    public class BattleActionManagerVariable
    {
        /// <summary>
        /// Effect prefabs for action outcomes and states (parry, critical, luck, focus, chant,
        /// stun, frostbite, next-critical, the water and aegis variants, undead, electric charge);
        /// several share the same header text, so go by field names.
        /// </summary>
        [Header("クリティカル演出量エフェクト")]
        public GameObject ParryFx;
        [Header("クリティカル演出量エフェクト")]
        public GameObject CriticalFx;
        [Header("幸運エフェクト")]
        public GameObject LuckFx;
        [Header("専心エフェクト")]
        public GameObject FocusFx;
        [Header("祈りエフェクト")]
        public GameObject StarChantFx;
        [Header("スタンエフェクト")]
        public GameObject StunFx;
        [Header("クリティカル演出エフェクト")]
        public GameObject FrostBiteFx;
        [Header("クリティカル演出エフェクト")]
        public GameObject CritNextFx;
        [Header("クリティカル演出エフェクト")]
        public GameObject WATERHRLF_ONCEFx;
        [Header("クリティカル演出エフェクト")]
        public GameObject AEGISHRLF_ONCEFx;
        [Header("クリティカル演出エフェクト")]
        public GameObject WATERHRLFFx;
        [Header("クリティカル演出エフェクト")]
        public GameObject UNDEADFx;
        [Header("荷電エフェクト")]
        public GameObject ElecChargeFx;


        /// <summary>
        /// Critical and dodge effects each have a position offset and a sound effect ID; the _R
        /// dodge and copy prefabs are separate variants of DodgeFx and CopyFx.
        /// </summary>
        [Header("クリティカル演出量エフェクト表示位置オフセット")]
        public Vector3 CriticalFxPosOffset;

        [Header("クリティカル演出量SE")]
        public AUDIO.ESE CriticalSE;


        [Header("回避演出量エフェクト")]
        public GameObject SatanFx;
        [Header("回避演出量エフェクト")]
        public GameObject DodgeFx;
        [Header("回避演出量エフェクト")]
        public GameObject CopyFx;
        [Header("回避演出量エフェクト")]
        public GameObject DodgeFx_R;
        [Header("回避演出量エフェクト")]
        public GameObject CopyFx_R;


        [Header("回避演出量エフェクト表示位置オフセット")]
        public Vector3 DodgeFxPosOffset;

        [Header("回避演出量SE")]
        public AUDIO.ESE DodgeSE;

        [Header("召喚演出量エフェクト")]
        public GameObject SummonFx;

        /// <summary>
        /// Debuff blocking has its own prefab, position offset and sound, the same three parts as
        /// the critical and dodge groups.
        /// </summary>
        [Header("デバフ防御エフェクト演出量エフェクト")]
        public GameObject DebuffBlockFx;

        [Header("デバフ防御エフェクト表示位置オフセット")]
        public Vector3 DebuffBlockPosOffset;

        [Header("デバフ防御SE")]
        public AUDIO.ESE DebuffBlockSE;


        /// <summary>
        /// Gimmick states: a waiting effect, a fire warning effect and sound, and a cancel effect
        /// and sound.
        /// </summary>
        [Header("ギミック(待機中)エフェクト")]
        public GameObject GimmickChargeFx;

        [Header("ギミック発動(NG)予告エフェクト")]
        public GameObject GimmickFireFx;

        [Header("ギミック発動(NG)予告SE")]
        public AUDIO.ESE GimmickFireSE;

        [Header("ギミックキャンセル(OK)エフェクト")]
        public GameObject GimmickCancelFx;

        [Header("ギミックキャンセル(OK)SE")]
        public AUDIO.ESE GimmickCancelSE;

        /// <summary>
        /// Spawned at the character's center for action, reload, magic chain and unison chain;
        /// InjuryFX and ExtraActionFX share one header.
        /// </summary>
        [Header("アクションボタン押下時、キャラクター中心に生成")]
        public GameObject BAFX_ACTION;

        [Header("リロードボタン押下時、キャラクター中心に生成")]
        public GameObject BAFX_RELOAD;

        [Header("マジックチェイン発生時、キャラクター中心に生成")]
        public GameObject BAFX_CHAIN;

        [Header("ユニゾンチェイン発生時、キャラクター中心に生成")]
        public GameObject BAFX_UNISON;


        [Header("怪我ダメージエフェクト")]
        public GameObject InjuryFX;

        [Header("怪我ダメージエフェクト")]
        public GameObject ExtraActionFX;


        [Header("敵への接近時のキャラクター移動のdurationへの倍率(0.9で早く 1.1で遅くなる)")]
        public float DashMoveTime = 1.0f;

        [Header("通常ガードの防御倍率")]
        public float NomalGuardMag = 0.2f;

        [Header("バフデバフのPopText補正位置")]
        public float PopTextAjustY = 40.0f;

        /// <summary>
        /// By default the stacking step (20) is half the base popup offset (40).
        /// </summary>
        [Header("バフデバフのPopText補正位置(重ねて表示する場合のずらすオフセット)")]
        public float PopTextAjustYNext = 20.0f;

        [Header("キャラが戻るまでの待ち時間(デバフを初期位置で発動させるために使用))")]
        public float BackWait = 0.5f;

        [Header("敵対象範囲エフェクト中心座標")]
        public Vector3 PosRangeEnemy = new Vector3(-215f, -10f, 10f);

        [Header("味方対象範囲エフェクト中心座標")]
        public Vector3 PosRangePlayer = new Vector3(215f, -10f, 10f);

        [Header("プレイヤー行動時のソーティングオーダーデフォルト値")]
        public int PlayersortingOrderDef = 10;

        /// <summary>
        /// The acting player's sorting order is 11 by default, one above the default of 10, so the
        /// acting character draws above characters left at the default.
        /// </summary>
        [Header("プレイヤー行動時のソーティングオーダー補正")]
        public int PlayersortingOrder = 11;


        [Header("マルチの雑魚のギミックターン")]
        public int GimmickShortTurn = 2;

    }

    /// <summary>
    /// Size, position and scale adjustments for the gauge prefab, plus a separate position tweak
    /// for the gauge itself.
    /// </summary>
    [System.Serializable]
    public class BUIRashGaugePrefab
    {
        public Vector2 AdjustSIZE;
        public Vector3 AdjustPOS;
        public Vector3 GaugeScale;
        public float GaugeAdjustPOS;
    }

    /// <summary>
    /// Command UI settings: layout tweaks, deck position, reload and draw effects with their sound
    /// lists, draw tween timing, input bindings, indicator icon offsets, unison damage rates, power
    /// up and down feedback, and per-command effect offsets.
    /// </summary>
    [System.Serializable]
    public class BUICommandPrefab
    {
        public Vector2 AdjustSIZE;
        public Vector3 AdjustPOS;

        public Vector3 CommandScale;
        public float CommandAdjustPOS;

        public Vector3 DeckPos;

        [ReadOnly]
        public GameObject FX_DECK_RELOAD;

        [ReadOnly]
        public List<AUDIO.ESE> DeckReloadSE;

        [ReadOnly]
        public GameObject FX_RELOAD_HAND;

        [ReadOnly]
        public List<AUDIO.ESE> ReloadSE;


        [ReadOnly]
        public GameObject FX_DRAW;

        [ReadOnly]
        public List<AUDIO.ESE> DrawSE;

        [ReadOnly]
        public GameObject FX_HP_RELOAD_CHARA;


        /// <summary>
        /// Card draw tween: DrawEase shapes each draw, DrawDuration (0.25) is one draw's length and
        /// DrawBetweenDuration (0.1) is the gap between draws.
        /// </summary>
        [HideReferenceObjectPicker]
        public Ease DrawEase = Ease.OutQuad;
        public float DrawBetweenDuration = 0.1f;
        public float DrawDuration = 0.25f;

        /// <summary>
        /// Eight input bindings: four directions, then the same four as long-press variants.
        /// </summary>
        [ReadOnly]
        public InputActionReference IAR_TOP;
        [ReadOnly]
        public InputActionReference IAR_RIGHT;
        [ReadOnly]
        public InputActionReference IAR_BOTTOM;
        [ReadOnly]
        public InputActionReference IAR_LEFT;
        [ReadOnly]
        public InputActionReference IAR_TOP_LONG;
        [ReadOnly]
        public InputActionReference IAR_RIGHT_LONG;
        [ReadOnly]
        public InputActionReference IAR_BOTTOM_LONG;
        [ReadOnly]
        public InputActionReference IAR_LEFT_LONG;

        /// <summary>
        /// Indicator icon offsets: one shared by the top and left slots, one by the right and
        /// bottom slots.
        /// </summary>
        public Vector3 AdjustIndicatorIconTOPLEFT;
        public Vector3 AdjustIndicatorIconRIGHTBOTTOM;

        [Header("ユニゾンチェインのダメージレート")]
        public List<float> UnisonDamageRate;

        /// <summary>
        /// Power-up and power-down feedback each pair an audio clip with an effect prefab; the
        /// turn-start effect has no sound.
        /// </summary>
        [ReadOnly]
        public AudioClip COMMAND_POWER_UP_SE;
        [ReadOnly]
        public GameObject COMMAND_POWER_UP_FX;

        [ReadOnly]
        public AudioClip COMMAND_POWER_DOWN_SE;
        [ReadOnly]
        public GameObject COMMAND_POWER_DOWN_FX;

        [ReadOnly]
        public GameObject COMMAND_TURN_START_FX;

        /// <summary>
        /// Per-command effect offsets, keyed by the ID in each CommandFXAdjustPOS entry.
        /// </summary>
        public List<CommandFXAdjustPOS> commandFXAdjustPOs;
    }

    /// <summary>
    /// Speech bubble settings: a flag for battle bubbles and their position.
    /// </summary>
    [System.Serializable]
    public class Fukidashi
    {
        public bool BattleFukidasiFlg;
        public Vector3 FukidashiPos;
    }

    /// <summary>
    /// Battle action message positions: a Y offset plus pre-move and move X positions, kept
    /// separately for the player and enemy sides.
    /// </summary>
    [System.Serializable]
    public class MessageBattleAction
    {
        public float MessagePosOffsetY;
        public float PreMoveMasagePlayerPos_X;
        public float MoveMasagePlayerPos_X;
        public float PreMoveMessageEnemyPos_X;
        public float MoveMessageEnemyPos_X;
    }

    [System.Serializable]
    public class MessageBattleActionEnemy
    {
        public Vector3 AdjustPOS;
    }

    [System.Serializable]
    public class MessageBattleInfo
    {
        public Vector3 AdjustPOS;
    }

    /// <summary>
    /// Normal and unison combo hits each have their own hit effect prefab and volume parameter
    /// list.
    /// </summary>
    [System.Serializable]
    public class ComboEffect
    {
        [ReadOnly]
        public GameObject COMBO_HITFX_Prefab;
        [ReadOnly]
        public List<COMDATA.VolumeParm> COMBO_HIT_VolumeParms;

        [ReadOnly]
        public GameObject UNISON_COMBO_HITFX_Prefab;
        [ReadOnly]
        public List<COMDATA.VolumeParm> UNISON_COMBO_HIT_VolumeParms;



    }

}
