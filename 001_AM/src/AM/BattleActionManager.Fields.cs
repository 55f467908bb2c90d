/*
 * Holds a battle fighter's per-battle state and sets it up. Init must run first: it stores the
 * stand-by time, resolves the managers and masters through the game manager and singletons, and
 * takes the character and option data. NextAction and ActionSEQ then fill the action fields for
 * each queued action, and ApplyMagicKindSub bundles its per-call values in MagicKindSubLocals and
 * hands them to one BuffDebuffPass per buff or debuff sub-kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CHAR;
using COMDATA;
using MAGIC;
using SYS;
using BU;

namespace AM
{
    /// <summary>
    /// BattleActionManagerの変数と初期化。
    /// </summary>
    public partial class BattleActionManager : MonoBehaviour
    {
        #region インスペクター設定（プレハブ）
        [Header("ダッシュエフェクト")]
        [SerializeField] private GameObject _dash_S_FxPrefab;
        [SerializeField] private GameObject _dash_M_FxPrefab;
        [SerializeField] private GameObject _dash_M2_FxPrefab;
        [SerializeField] private GameObject _dash_L_Fx_Prefab;
        /// <summary>
        /// Counterparts of the four dash effects above, for the reversed direction this header
        /// names.
        /// </summary>
        [Header("ダッシュエフェクト(反転)")]
        [SerializeField] private GameObject _dash_S_FxPrefab_R;
        [SerializeField] private GameObject _dash_M_FxPrefab_R;
        [SerializeField] private GameObject _dash_M2_FxPrefab_R;
        [SerializeField] private GameObject _dash_L_Fx_Prefab_R;

        [Header("ブロックエフェクト")]
        [SerializeField] private GameObject _blockFxPrefab;
        [SerializeField] private GameObject _blockBreakFxPrefab;
        [SerializeField] private GameObject _blockBreakFxPrefabE;

        [Header("ガードエフェクト")]
        [SerializeField] private GameObject _gurdFxPrefab;
        [Header("吹き出し")]
        [SerializeField] private GameObject _fukidashiPrefab;
        [Header("召喚オブジェクト")]
        [SerializeField] private GameObject _summonObjPrefab;
        [Header("敵死亡エフェクト")]
        [SerializeField] private GameObject _enemyDeathEffect;
        [Header("敵行動予約エフェクト")]
        public GameObject EnemyStandbyReadyFx;

        [Header("援護攻撃エフェクト")]
        [SerializeField] private GameObject _assistEffect;
        [Header("援護攻撃ポストエフェクト")]
        [SerializeField] private List<COMDATA.VolumeParm> _assistVolume;

        [Header("行動中エフェクト(子オブジェクト)")]
        [SerializeField] private GameObject _ActionFX;
        [SerializeField] private GameObject _EnemyGimmikFX_A;
        [SerializeField] private GameObject _EnemyGimmikFX_B;
        [SerializeField] private GameObject _EnemyGimmikFX_C;
        [Header("コマンドウィンドウインジケータ")]
        [SerializeField] private GameObject _buttonIndicator;

        [Header("残像マテリアル")]
        [SerializeField] private Material PlayerMaterial;
        [SerializeField] private Material EnemyMaterial;
        [SerializeField] private Material BossMaterial;
        #endregion

        #region マスター・マネージャー参照（Initで設定）
        private GameManager _gameManager;
        private UtilityManager _utilityManager;
        private BattleCameraManager _cameraManager;
        private SystemVariableMaster _systemVariableMaster;
        private MagicMaster _magicMaster;
        private BuffDebuffMaster _buffDebuffMaster;
        /// <summary>
        /// Supplies PopTextAjustY, PopTextAjustYNext and CriticalFxPosOffset, which the lantern
        /// ability and sub-kind code read for pop text and effect placement.
        /// </summary>
        private BattleActionManagerVariable _battleActionManagerVariable;
        #endregion

        #region 外部から参照される状態
        /// <summary>
        /// 行動待機に入った時刻。未待機は遠い未来の日付。
        /// </summary>
        public DateTime StandByTime { get; set; }
        public GameObject Satanfx { get; set; }
        public GameObject BFx { get; set; }
        public bool FadeHalf_FLG { get; set; } = false;
        public bool PStunFlg { get; set; } = false;
        public bool PstunNoStatuEffectDamage { get; set; } = false;
        /// <summary>
        /// ApplyMagicKindSub raises this at the end of each call whose magic is
        /// MG_AB_SKIP_DEBUFFCLEAR; while it is up, that magic's party-wide and enemy-wide clears
        /// are skipped, so they happen once per action.
        /// </summary>
        public bool MG_AB_SKIP_DEBUFFCLEAR_FLG { get; set; } = false;
        #endregion

        #region アクション制御
        /// <summary>
        /// NextAction sets both from the queued entry; ActionSEQ reads ACT, RANGE, FX_Range and
        /// TOTALHIT, and ApplyMagicKindSub checks the ID.
        /// </summary>
        private MAGIC.Magic _currentMagic;
        private MAGIC.MagicSlotData _magicSlotData;
        /// <summary>
        /// Counts from 1: NextAction reads ActionCoSEQ.ASEQ at this value minus one, so it must be
        /// at least 1 before NextAction runs.
        /// </summary>
        private int _actionControllCount = 0;

        private ECHARATYPE _ePREVCHARATYPE;
        private int _prevSEQ = 0;
        private ECHARATYPE _eFXTARGETCHARATYPE;
        private int _fxSeq = 0;
        private EFXPOS _fxPos;

        private Vector3 _nextTargetPOS;
        private float _nextTargetWidth;
        private float _nextTargetHight;
        private Vector3 _actionStartPos;
        private Vector2 _pivotBK;

        private bool _goDashFlg = false;
        private bool _partyAttackFlg = false;
        private bool _targetChangeFlg = false;
        private bool _blnCancelFlgEnd = false;
        private bool _blnOnDamageCancelFlg = false;
        private bool _onDamage = false;
        private bool _criticalFlg = false;
        private bool _guardMagicSuccessFlg = false;
        private GameObject _guardMagicGameObject;
        private bool _outcloth = false;
        private bool _paralize = false;
        private bool _releaseflg = false;
        private bool _spSatanflg = false;
        /// <summary>
        /// Recomputed by NextAction for each action: true only for a player whose previous target
        /// type was ENEMY, always false for an enemy.
        /// </summary>
        private bool _enemytargetSinglar = false;
        private bool _cutSceneFLG = false;
        #endregion

        #region ヒット・ダメージ集計
        /// <summary>
        /// Reset to 0 by NextAction for each queued action.
        /// </summary>
        private int _cosHit = 0;
        private int _hitCounter = 0;
        private int _totalDmg = 0;
        private int _intAttackDamage = 0;
        private int _focusTurn = 0;
        private int fxI = 0;
        private int DamageCount = 0;
        #endregion

        #region エフェクト・SE
        private GameObject _mainEffect;
        /// <summary>
        /// ActionSEQ destroys the previous one before each player action and makes a new one,
        /// parented to the BattleManager, only for RANGE magic that has an FX_Range; otherwise it
        /// stays null.
        /// </summary>
        private GameObject _mainEffectRange;
        private GameObject _gimmikFX;
        private GameObject _gurdFx;
        private GameObject _fukidashi;
        private AudioClip _actClip;
        private AudioClip _actClipSub;
        #endregion

        #region メッセージ表示
        private bool isShowingMessage = false;
        private bool isShowingMessage_ability = false;
        private Coroutine messageRoutine;
        #endregion

        /// <summary>
        /// Sets up the fighter for a battle: the stand-by time, the masters taken from the game
        /// manager, the character data and the option data.
        /// </summary>
        public void Init(DateTime standByTime, GameManager gameManager, CharaData chara, OptionData optionData)
        {
            StandByTime = standByTime;

            _gameManager = gameManager;
            _utilityManager = SingletonMonoBehaviour<UtilityManager>.Ins;
            _cameraManager = SingletonMonoBehaviour<BattleCameraManager>.Ins;
            _battleManager = SingletonMonoBehaviour<BattleManager>.Ins;

            _systemVariableMaster = gameManager.systemVariableMaster;
            _magicMaster = gameManager.magicMaster;
            _buffDebuffMaster = gameManager.buffDebuffMaster;
            // Read through _systemVariableMaster, so it has to follow that assignment.
            _battleActionManagerVariable = _systemVariableMaster.ScreenBattle.BCHARA.BattleActionManagerVariable;
            _saveData = gameManager.GetSaveData();
            _optionData = optionData;

            charaData = chara;
            audioSource = GetComponent<AudioSource>();
        }

        /// <summary>
        /// BattleActionManagerにBCUI（ステータスUI）を参照させる
        /// </summary>
        public void SetBCUI(GameObject bcui)
        {
            BCUIStatus = bcui;
        }

        /// <summary>
        /// Locals shared by the buff and debuff passes of ApplyMagicKindSub.
        /// </summary>
        private sealed class MagicKindSubLocals
        {
            public BattleActionManager owner;
            public CharaData targetCharaData;
            /// <summary>
            /// Picked from BattleManager.BCHARs for a PLAYER target, otherwise from BCHARENEMYs,
            /// indexed by SEQ; targetCharaData comes from its BattleActionManager.
            /// </summary>
            public GameObject targetGameObject;
            public float buf_text_posy_offset;
            public CalcDamageData calcDamage;
            /// <summary>
            /// True when the magic ID is 3000 to 3004, tested as one unsigned compare: ID 3002
            /// gives 2, which passes; ID 2999 gives -1, which as uint is 4294967295 and fails.
            /// </summary>
            public bool notCostAdjust;
        }

        private sealed partial class BuffDebuffPass
        {
            public int abiturnDEBUFF;
            public int abiturnBUFF;
            public MagicKindSubLocals locals;
        }
    }
}
