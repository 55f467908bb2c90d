/*
 * Declares four enums for buffs and debuffs: a two-way category, the ID of each buff or debuff,
 * when it ends, and a value type. EBUFFDEBUFFID is cut into blocks by explicit initializers (-1,
 * 4, 17, 22, 50, 89, 1000, 8000, 10000). Members after each initializer count up by one, so a
 * member's position within its block fixes its value. EBUFFCATEGORY, EENDTYPE and
 * EVALUTYPE_BUFFDEBUFF have no initializers and number from 0 in declaration order. No member here
 * links one enum to another.
 */
using System;
using UnityEngine;
namespace BU
{
	// -----------------------------------------
	// バフ/デバフカテゴリ
	// -----------------------------------------
	public enum EBUFFCATEGORY
	{
		/// <summary>
		/// BUFF is 0 and DEBUFF 1, so a category left at its default value reads as BUFF.
		/// </summary>
		BUFF	,			// バフ
		DEBUFF	,			// デバフ
	}
	// -----------------------------------------
	// バフ/デバフID
	// -----------------------------------------
	[System.Serializable]
	public enum EBUFFDEBUFFID
	{
		/// <summary>
		/// No member has the value 0, so a default-initialised EBUFFDEBUFFID holds 0, which is
		/// neither BD_NONE nor any named ID; BD_NONE has to be assigned to mean none.
		/// </summary>
		BD_NONE				= -1,
		/// <summary>
		/// BD_POISON is pinned at 4 and the next four follow implicitly, giving BD_STAN 5 through
		/// BD_GUARD 8; inserting a member here would shift those four.
		/// </summary>
		BD_POISON			= 4,
		BD_STAN				,
		BD_STONE			,
		BD_PARALYZE			,
		BD_GUARD			,
		/// <summary>
		/// Explicit values leave gaps: after BD_GUARD at 8 nothing takes 9 to 16, and
		/// BD_DEBUFF_BLOCK sits alone at 17.
		/// </summary>
		BD_DEBUFF_BLOCK		= 17,
		/// <summary>
		/// BD_BLOCK at 22 is followed implicitly by BD_BLOCK_BLEAK at 23, the last value before the
		/// explicit 50 of BD_GUARDBREAK.
		/// </summary>
		BD_BLOCK			= 22,
		BD_BLOCK_BLEAK		,
		BD_GUARDBREAK		= 50,
		/// <summary>
		/// From 89 the values run without another initializer through BD_MP_HEAL_TURND at 154, so
		/// any member inserted in this run moves every later one up to that point by one.
		/// </summary>
		BD_STUN_PROB		= 89,
		BD_STUN_ATTAK		,
		BD_STUN_DEFFENSE	,
		BD_STUN_SUPPORT		,
		BD_STUN_SPATTAK		,
		BD_MP_HEAL			,
		BD_CRITICAL_UP		,
		BD_ATACK_S			,
		BD_DEFFENCE_S		,
		BD_CRITICAL_S		,
		BD_DODGE_S			,
		BD_BLOCK_S			,
		BD_PROVOK_S			,
		/// <summary>
		/// Each graded group uses five consecutive values in the order SS, S, M, L, LL; for example
		/// BD_ATTACK_SS is 102 and BD_ATTACK_LL 106, then BD_DEFENCE_SS starts at 107.
		/// </summary>
		BD_ATTACK_SS		,
		BD_ATTACK_S			,
		BD_ATTACK_M			,
		BD_ATTACK_L			,
		BD_ATTACK_LL		,
		BD_DEFENCE_SS		,
		BD_DEFENCE_S		,
		BD_DEFENCE_M		,
		BD_DEFENCE_L		,
		BD_DEFENCE_LL		,
		BD_DAMAGE_SS		,
		BD_DAMAGE_S			,
		BD_DAMAGE_M			,
		BD_DAMAGE_L			,
		BD_DAMAGE_LL		,
		BD_ADD_BLOCK_SS		,
		BD_ADD_BLOCK_S		,
		BD_ADD_BLOCK_M		,
		BD_ADD_BLOCK_L		,
		BD_ADD_BLOCK_LL		,
		BD_ADD_CRITICAL_SS	,
		BD_ADD_CRITICAL_S	,
		BD_ADD_CRITICAL_M	,
		BD_ADD_CRITICAL_L	,
		BD_ADD_CRITICAL_LL	,
		BD_ADD_DODGE_SS		,
		BD_ADD_DODGE_S		,
		BD_ADD_DODGE_M		,
		BD_ADD_DODGE_L		,
		BD_ADD_DODGE_LL		,
		BD_STUN_PROB_SS		,
		BD_STUN_PROB_S		,
		BD_STUN_PROB_M		,
		BD_STUN_PROB_L		,
		BD_STUN_PROB_LL		,
		/// <summary>
		/// This group has only S, M and L at 137 to 139, so the five-step pattern of the
		/// neighbouring groups does not hold and BD_ATTACK_D_SS follows at 140.
		/// </summary>
		BD_MP_DRAIN_S		,
		BD_MP_DRAIN_M		,
		BD_MP_DRAIN_L		,
		BD_ATTACK_D_SS		,
		BD_ATTACK_D_S		,
		BD_ATTACK_D_M		,
		BD_ATTACK_D_L		,
		BD_ATTACK_D_LL		,
		BD_DEFENCE_D_SS		,
		BD_DEFENCE_D_S		,
		BD_DEFENCE_D_M		,
		BD_DEFENCE_D_L		,
		BD_DEFENCE_D_LL		,
		BD_BLOCK_SELF_BREAK	,
		BD_TAKEAWAY			,
		BD_TURN				,
		BD_AUTO_HEAL		,
		BD_MP_HEAL_TURND	,
		/// <summary>
		/// A new block starts at 1000 and runs implicitly for 108 members, ending at
		/// BD_SHIELD_BASH_GIMMIK with 1107, well below the next initializer at 8000.
		/// </summary>
		BD_GRIFON_GIMMIK_A	= 1000,
		BD_GOBLIN_GIMMIK_A	,
		BD_GOBLIN_F_GIMMIK_A,
		BD_BIRD_GIMMIK_A	,
		BD_BIRD_GIMMIK_B	,
		BD_KILLERWOLF_GIMMIK_A,
		BD_KILLERWOLF_GIMMIK_B,
		BD_VULCAN_GIMMIK_A	,
		BD_VULCAN_GIMMIK_B	,
		BD_EVILWOLF_GIMMIK_A,
		BD_EVILWOLF_GIMMIK_B,
		BD_FLOG_GIMMIK_A	,
		BD_FLOG_GIMMIK_B	,
		BD_REGION_GIMMIK_A	,
		BD_REGION_GIMMIK_B	,
		BD_REZARD_GIMMIK_A	,
		BD_REZARD_GIMMIK_B	,
		BD_BIGGOBLIN_GIMMIK_A,
		BD_BIGGOBLIN_GIMMIK_B,
		BD_MONOEYE_GIMMIK_A	,
		BD_MONOEYE_GIMMIK_B	,
		BD_DERIORA_GIMMIK_A	,
		BD_DERIORA_GIMMIK_B	,
		BD_DERIORA_GIMMIK_C	,
		BD_DROMANIMA_GIMMIK_A,
		BD_DROMANIMA_GIMMIK_B,
		BD_DROMANIMA_GIMMIK_C,
		BD_EVILOGUR_GIMMIK_A,
		BD_EVILOGUR_GIMMIK_B,
		BD_EVILOGUR_GIMMIK_C,
		BD_BLTOGRIM_GIMMIK_A,
		BD_BLTOGRIM_GIMMIK_B,
		BD_BLTOGRIM_GIMMIK_C,
		BD_ACNOROGIA_GIMMIK_A,
		BD_ACNOROGIA_GIMMIK_B,
		BD_ACNOROGIA_GIMMIK_C,
		BD_ACNOROGIA_GIMMIK_D,
		BD_LASTBOSS_GIMMIK_A,
		BD_LASTBOSS_GIMMIK_B,
		BD_LASTBOSS_GIMMIK_C,
		BD_LASTBOSS_GIMMIK_D,
		BD_LASTBOSS_GIMMIK_E,
		BD_LASTBOSS_GIMMIK_F,
		BD_TRUELASTBOSS_GIMMIK_A,
		BD_TRUELASTBOSS_GIMMIK_B,
		BD_TRUELASTBOSS_GIMMIK_C,
		BD_TRUELASTBOSS_GIMMIK_D,
		BD_TRUELASTBOSS_GIMMIK_E,
		BD_TRUELASTBOSS_GIMMIK_F,
		BD_EVILOGUR_SOLO_GIMMIK_A,
		BD_EVILOGUR_SOLO_GIMMIK_B,
		BD_EVILOGUR_SOLO_GIMMIK_C,
		BD_GOBLINE_ROGEU_GIMMIK_A,
		BD_GOBLINE_ROGEU_GIMMIK_B,
		BD_GOBLINE_ROGEU_GIMMIK_C,
		/// <summary>
		/// The BD_SELF_ entries carry on the same run without an initializer, so BD_SELF_MAXBLOCK
		/// is 1055.
		/// </summary>
		BD_SELF_MAXBLOCK	,
		BD_SELF_REVENGE		,
		BD_SELF_CONVINATION_ATK,
		BD_SELF_CONVINATION_DEF,
		BD_SELF_READER		,
		BD_SELF_REVENGE_SOUL_GIMMIK_A,
		BD_SELF_CALL_GIMMIK_A,
		BD_SELF_BOMB_GIMMIK_A,
		BD_SELF_ATK_DOWN_GIMMIK_A,
		BD_SELF_DEF_DOWN_GIMMIK_A,
		BD_SELF_POISON_GIMMIK_A,
		BD_ANTI_MAGIC		,
		BD_POISON_STRONG	,
		BD_SELF_MAXBLOCK_SHORT,
		BD_ANTI_MAGIC_SHORT	,
		BD_INJURY			,
		BD_RELOADZERO		,
		BD_RELOADDOWN		,
		BD_CHAIN_UP			,
		BD_CRITICAL_EFFECT_UP,
		BD_CHAIN_UP_S		,
		BD_CRITICAL_EFFECT_UP_S,
		BD_WCAST			,
		BD_GATE_01			,
		BD_GATE_02			,
		BD_GATE_03			,
		BD_GATE_04			,
		BD_LAVZERO			,
		BD_BOSSRUSH			,
		BD_CARD_MASTER		,
		BD_MONSTER_MASTER	,
		BD_CHAIN_MASTER		,
		BD_CHAIN_UP_SKILL_01,
		BD_CHAIN_UP_SKILL_02,
		BD_CHAIN_UP_01		,
		BD_CHAIN_UP_02		,
		BD_CHAIN_UP_03		,
		BD_CHAIN_UP_04		,
		BD_CRITICAL_EFFECT_UP_SKILL_01,
		BD_CRITICAL_EFFECT_UP_SKILL_02,
		BD_CRITICAL_EFFECT_UP_01,
		BD_CRITICAL_EFFECT_UP_02,
		BD_CRITICAL_EFFECT_UP_03,
		BD_CRITICAL_EFFECT_UP_04,
		BD_CHAIN_UP_05		,
		BD_CHAIN_UP_SKILL_04,
		BD_CHAIN_UP_SKILL_05,
		BD_CRITICAL_EFFECT_UP_05,
		BD_CRITICAL_EFFECT_UP_SKILL_04,
		BD_CRITICAL_EFFECT_UP_SKILL_05,
		BD_CHAIN_UP_06		,
		BD_BOSSRUSH_02		,
		BD_SHIELD_BASH_GIMMIK,
		/// <summary>
		/// The block from 8000 runs implicitly to BD_PARALYZE_HARF at 8134; the DB_-prefixed
		/// terrain entries are part of it at 8004 to 8007.
		/// </summary>
		BD_DUMMY_GIMMICK_A	= 8000,
		BD_DUMMY_GIMMICK_B	,
		BD_DUMMY_GIMMICK_C	,
		BD_DUMMY_GIMMICK_D	,
		DB_TERRAIN_EFFECT_ATK,
		DB_TERRAIN_EFFECT_DEF,
		DB_TERRAIN_EFFECT_CRITICAL,
		DB_TERRAIN_EFFECT_POISON,
		/// <summary>
		/// The ten Ex entries take 8008 to 8017 in declaration order.
		/// </summary>
		BD_ExAries			,
		BD_ExTaurus			,
		BD_ExGemini			,
		BD_ExCancer			,
		BD_ExLeo			,
		BD_ExBargo			,
		BD_ExScorpion		,
		BD_ExSajitarius		,
		BD_ExAquarius		,
		BD_ExCapricorn		,
		BD_LUCK				,
		BD_FOCUS			,
		BD_BURN				,
		BD_STARQUAKE		,
		BD_FREEZE			,
		BD_GASH				,
		BD_WHIRLWIND		,
		BD_STAR_CHANT		,
		BD_THUNDER			,
		BD_FROSTBITE		,
		BD_CRITICAL_NEXT	,
		BD_EXATTACK_SWORD_ICE,
		BD_EXATTACK_SWORD_TENRIN,
		BD_EXATTACK_SWORD_YUZETSU,
		BD_EXATTACK_SWORD_NAKAGAMI,
		BD_ASSULT			,
		BD_OUTCLOTH			,
		BD_DECK_RELOAD_DAMAGE,
		BD_REDRAW_COST_UP	,
		BD_ITEM_LOCK		,
		BD_CARD_TYPE_LOCK_ATTACK,
		BD_CARD_TYPE_LOCK_BLOCK,
		BD_CARD_TYPE_LOCK_SUPPORT,
		BD_CARD_TYPE_LOCK_NORMAL,
		BD_CARD_TYPE_LOCK_SUMMON,
		BD_ICE_COMMAND_DISABLED,
		BD_ICE_REDRAW_DISABLED,
		BD_LEVITATION_A		,
		BD_LEVITATION_B		,
		BD_LEVITATION_C		,
		BD_CHAIN_INACTIVE	,
		BD_FLAME_SHIELD		,
		BD_ICE_SHIELD		,
		BD_THUNDER_SHIELD	,
		BD_WIND_SHIELD		,
		BD_ANTI_NORMAL		,
		BD_ANTI_NORMAL_SHORT,
		BD_EXATTACK_GEMINI	,
		BD_DEN_DEBUFF_REDARW,
		BD_DEN_DEBUFF_ITEMLOCK,
		BD_DEN_DEBUFF_CARDICELOCK,
		BD_DEN_DEBUFF_ACTIONDAMAGE,
		BD_DEN_DEBUFF_CURS	,
		BD_DEN_DEBUFF_PARALIZE,
		BD_BMP				,
		BD_SELF_REVENGE_HYPER,
		BD_THUNDER_CHARGE_GIMMIK_A,
		BD_FLAME_CHARGE_GIMMIK_A,
		BD_ICE_CHARGE_GIMMIK_A,
		BD_SATANSOUL		,
		/// <summary>
		/// Three parallel sets of eight follow: BD_DAMAGEUP_01 to _08 are 8068 to 8075, BD_CRITFXUP
		/// 8076 to 8083 and BD_CHAINUP 8084 to 8091.
		/// </summary>
		BD_DAMAGEUP_01		,
		BD_DAMAGEUP_02		,
		BD_DAMAGEUP_03		,
		BD_DAMAGEUP_04		,
		BD_DAMAGEUP_05		,
		BD_DAMAGEUP_06		,
		BD_DAMAGEUP_07		,
		BD_DAMAGEUP_08		,
		BD_CRITFXUP_01		,
		BD_CRITFXUP_02		,
		BD_CRITFXUP_03		,
		BD_CRITFXUP_04		,
		BD_CRITFXUP_05		,
		BD_CRITFXUP_06		,
		BD_CRITFXUP_07		,
		BD_CRITFXUP_08		,
		BD_CHAINUP_01		,
		BD_CHAINUP_02		,
		BD_CHAINUP_03		,
		BD_CHAINUP_04		,
		BD_CHAINUP_05		,
		BD_CHAINUP_06		,
		BD_CHAINUP_07		,
		BD_CHAINUP_08		,
		BD_REBELLION		,
		BD_WATERBODY		,
		BD_WATERBUBBLE		,
		BD_ELECHOLDER		,
		BD_ELECCHARGE		,
		BD_EXATTACK_ELFMAN	,
		BD_EXATTACK_THUNDER	,
		BD_EXATTACK_CANA	,
		BD_UNDEAD			,
		/// <summary>
		/// The numeric suffixes are part of the names only; BD_STUN_20 has the value 8101 and
		/// BD_STUN_60 8105.
		/// </summary>
		BD_STUN_20			,
		BD_STUN_30			,
		BD_STUN_40			,
		BD_STUN_50			,
		BD_STUN_60			,
		BD_ATK_STUN_40		,
		BD_ATK_STUN_50		,
		BD_ATK_STUN_60		,
		BD_ATK_STUN_70		,
		BD_ATK_STUN_80		,
		BD_ATK_STUN_100		,
		BD_DEF_STUN_40		,
		BD_DEF_STUN_50		,
		BD_DEF_STUN_60		,
		BD_DEF_STUN_70		,
		BD_DEF_STUN_80		,
		BD_DEF_STUN_100		,
		BD_SUP_STUN_40		,
		BD_SUP_STUN_50		,
		BD_SUP_STUN_60		,
		BD_SUP_STUN_70		,
		BD_SUP_STUN_80		,
		BD_SUP_STUN_100		,
		BD_BMP_SHIELD		,
		BD_CURS_SHIELD		,
		BD_BMP_SHIELD_SHORT	,
		BD_CURS_SHIELD_SHORT,
		BD_FLAME_SHIELD_SHORT,
		BD_ICE_SHIELD_SHORT	,
		BD_THUNDER_SHIELD_SHORT,
		BD_WIND_SHIELD_SHORT,
		BD_GRIMOREHEART		,
		BD_PARALYZE_MIN		,
		BD_PARALYZE_HARF	,
		/// <summary>
		/// From 10000 each _01 entry is matched by a _02 entry five places later, for example
		/// BD_HADES_01 at 10000 and BD_HADES_02 at 10005, and BF_COPY follows at 10010.
		/// </summary>
		BD_HADES_01			= 10000,
		BD_MARDGEAL_01		,
		BD_IRENE_01			,
		BD_AUGUST_01		,
		BD_ACNOROGIA_H_01	,
		BD_HADES_02			,
		BD_MARDGEAL_02		,
		BD_IRENE_02			,
		BD_AUGUST_02		,
		BD_ACNOROGIA_H_02	,
		BF_COPY				,
		BD_BOAR_WAIT		,
		BD_SUPERBOAR_WAIT	,
		BD_ITEM_PACKN_WAIT	,
		BD_LACRIMA_PACKN_WAIT,
		BD_PSTUN			,
		BD_ATK_GAIN			,
		BD_DEF_GAIN			,
		BD_CRT_GAIN			,
		BD_CRTFX_GAIN		,
		BD_CHAINFX_GAIN		,
		BD_DODGE_GAIN		,
		BD_DODGE_STAY		,
		BD_CHAIN_STRIKER	,
		BD_BLOCK_STRIKER	,
		BD_DODGE_STRIKER	,
		BD_SUPPORT_STRIKER	,
		BD_CRITICAL_STRIKER	,
		BD_HEAVY_STRIKER	,
		BD_CHAISE_STRIKER	,
		BD_SUMMON_STRIKER	,
		BD_CHAIN_BLASTER	,
		BD_BLOCK_BLASTER	,
		BD_DODGE_BLASTER	,
		BD_SUPPORT_BLASTER	,
		BD_CRITICAL_BLASTER	,
		BD_HEAVY_BLASTER	,
		BD_CHAISE_BLASTER	,
		BD_SUMMON_BLASTER	,
		BD_AEGISHARLF		,
		/// <summary>
		/// Appended after BD_AEGISHARLF, so they run on from 10040 and no stored ID moves.
		/// </summary>
		BD_INSTANT_STUN		,
		/// <summary>
		/// BD_MELSHIZER_STUN is 10041, one past BD_INSTANT_STUN.
		/// </summary>
		BD_MELSHIZER_STUN		,
		BD_LIONELIO_IMP_STUN		,
		BD_WEAKNESS_FIRE		,
		BD_WEAKNESS_WATER		,
		BD_WEAKNESS_THUNDER		,
		BD_WEAKNESS_WIND		,
		BD_WEAKNESS_EARTH		,
		BD_ENEMY_BUFF_ATK_BLOCK_UP_ALL		,
		BD_ENEMY_BUFF_ATK_BLOCK_UP		,
		BD_STAR_SIGN_FIRE		,
		BD_STAR_SIGN_WIND		,
		BD_STAR_SIGN_THUNDER		,
		BD_STAR_SIGN_EARTH		,
		BD_HITPOINT_20p_WATER_BARRIER		,
		BD_BUFF_MP_MIN		,
		BD_DEAD_PROB		,
		BD_CONFU_PROB		,
		BD_SUP_CONFU_PROB		,
		BD_ATK_DODGE_PROB		,
		BD_DEF_ATK_DOWN_75PARSENT		,
		BD_DEF_DEF_DOWN_75PARSENT		,
		BD_WINDCHARGE		,
		BD_WINDDEBUFF		,
		BD_DEBUFFCLEAR		,
		BD_VIRTUE		,
		BD_SELFJUDGEMENT		,
		BD_SWORD_THE_MAGIC_STONE_4		,
		BD_SWORD_THE_MAGIC_STONE_5		,
		BD_SWORD_THE_MAGIC_STONE_6		,
		BD_SWORD_THE_MAGIC_STONE_7		,
		BD_SWORD_THE_MAGIC_STONE_8		,
		BD_RALLY_ALL_BUFF_SELF		,
		BD_RALLY_ALL_BUFF_SELF1		,
		BD_MAG_STUN_100		,
		BD_ATK_DEF_STUN_100		,
		BD_DEF_ATK_STUN_100		,
		BD_CRIFILTER_UP_030		,
		BD_CRIFILTER_UP_050		,
		BD_ATK_STUN		,
		/// <summary>
		/// BD_ATK_STUN_050 is 10080, the highest ordinary ID, which makes BD_SPECIAL_FIRST 10081.
		/// </summary>
		BD_ATK_STUN_050		,
		/// <summary>
		/// BD_SPECIAL_FIRST and BD_SPECIAL_LAST bound the range whose names are keyed by ID rather
		/// than by value type (BuffDebuffIconManager). They come last, so every ID above lies
		/// below that range.
		/// </summary>
		BD_SPECIAL_FIRST	,
		/// <summary>
		/// BD_SPECIAL_LAST is 10082, so the range holds only the two bound values unless members
		/// are declared between them.
		/// </summary>
		BD_SPECIAL_LAST		,
	}
	// -----------------------------------------
	// 終了タイプ
	// -----------------------------------------
	public enum EENDTYPE
	{
		/// <summary>
		/// ALLTURNSTART is 0 and NONE is 4, so a default-initialised end type is ALLTURNSTART, not
		/// NONE.
		/// </summary>
		ALLTURNSTART	,	// 全体ターン開始時
		TURNSTART		,	// 対象ターン開始時
		TURNSTARTCLEAR	,	// 対象ターン開始時無効
		TURNEND			,	// 対象ターン終了時
		NONE			,	// 無効
		/// <summary>
		/// CARDCOUNT 5 and EN_DEBUFF 6 follow NONE, so adding a member before NONE would change the
		/// value of NONE and both members after it.
		/// </summary>
		CARDCOUNT		,	// カードが引いた時
		EN_DEBUFF		,
	}
	// -----------------------------------------
	// 演算種別
	// -----------------------------------------
	public enum EVALUTYPE_BUFFDEBUFF
	{
		/// <summary>
		/// The bracketed numbers in the comments match the implicit values, NONE being 0; for
		/// example HP is 3 and TURN 45.
		/// </summary>
		NONE		,	// なし
		HPMAX		,	// HP	[1] 
		/// <summary>
		/// UNUSED placeholders hold their slots, so removing one would lower every later value and
		/// leave the bracketed numbers out of step.
		/// </summary>
		UNUSED1		,	// [2] 
		HP			,	// HP	[3] 
		MP			,	// MP	[4] 
		ATK			,	// 攻撃[5]
		DEF			,	// 防御[6]
		SPD			,	// 速度[7]
		LUC			,	// 強運[8]
		MPGAIN		,	// MP増加量[9]
		UNUSED2		,	// [10] 
		ANTI_POISON	,	// 毒無効[11]	
		UNUSED4		,	// [12] 
		UNUSED11	,	// [13] 
		UNUSED5		,	// [14] 
		UNUSED10	,	// [15] 
		UNUSED6		,	// [16] 
		UNUSED7		,	// [17] 
		UNUSED8		,	// [18] 
		UNUSED9		,	// [19] 
		ANTI_STONE	,	// 石化無効[20]	
		ANTI_PARALYZE,	// 麻痺無効[21] 
		RESURRECTION,	// 復活スキル[22] 
		/// <summary>
		/// DAMAGE_OVER_TIME carries no bracket but takes 23, between RESURRECTION at 22 and BLOCK
		/// at 24.
		/// </summary>
		DAMAGE_OVER_TIME, // 継続ダメージ
		BLOCK		,	// 防御[24] 
		BLOCK_BLEAK	,	// アタック[25] 
		LIMITING_ACTION,//行動制限(UNUSED)
		SLEEP		,	// 睡眠[27] 
		MARIONETTE	,	// 操作不可(攻撃不可）[28] 
		STOP		,	// 操作不可(防御・スキル不可）[29] 
		/// <summary>
		/// These values are numbered apart from EBUFFDEBUFFID: BURN here is 30, while BD_BURN is
		/// 8020.
		/// </summary>
		BURN		,	// 火傷[30] 
		UNUSED12	,	// [31] 
		TURN_SKIP	,	// 行動ターン阻害
		COMMAND_DISABLED	,	// コマンド操作不可
		GURAD_MAGIC			,	// 防魔
		DAMAGE_ITEM			,	// 呪宝
		DAMAGE_RATE			,	// 有害武装？
		CRITICAL			,	// クリティカル
		STUN_PROB			,	// 気絶
		PROVOK				,	// 挑発
		DODGE				,	// 回避
		DEBUFF_BLOCK		,	// 妨害無効
		SP_ATTACK_CHARGE	,	// 大魔術
		TAKE_AWAY			,	// 魔湿
		SP_COUNTERATTACK	,	// 極反撃
		TURN				,	//[45] ターンカウント
		MAX_BLOCK			,	// 鉄星
		MAX_BLOCK_ELEMENT	,	// 属星(炎星,凍星,雷星,風星)
		INJURY				,	// 醜態
		RELOAD_ZERO			,	// 山羊の時間
		RELOAD_DOWN			,	// 蟹の時間
		CHAINFX				,	// 蠍の宇宙(軽減)
		CRITICALFX			,	// 蟹の宇宙(up)
		WCAST				,	//[53] 吊り天秤
		REVENGE				,	//[54] 復讐の悪魔
		ExStar				,	// 星座効果
		LUCK				,	// 天運
		FOCUS				,	// 煉獄
		DAMAGE_OVER_TIME_BURN		,	// 炎獄
		DAMAGE_OVER_TIME_STARQUAKE	,	// 崩星
		DAMAGE_OVER_TIME_FREEZE		,	// 凍獄
		DAMAGE_OVER_TIME_GASH		,	// 裂斬
		DAMAGE_OVER_TIME_WHIRLWIND	,	// 烈風
		STAR_CHANT			,	// 星詠
		DAMAGE_OVER_TIME_THUNDER	,	// 嶽雷
		FROSTBITE			,	// 凍傷
		CRITICAL_NEXT		,	//[66] 一点突破
		EXATTACK_SWORD_ICE		,	// 氷神の剣(継続属性強化中のバフ)
		EXATTACK_SWORD_TENRIN	,	// 天輪の剣(属性発動時に付与されるバフ)
		EXATTACK_SWORD_YUZETSU	,	// 幽絶の剣(攻撃力アッパー中)
		EXATTACK_SWORD_NAKAGAMI,	// 中神の剣(クリ攻撃発動主のバフ)
		ASSULT				,	//[71]強襲
		OUTCLOTH			,	// 衣解式
		EXATTACK_SWORD_RED	,	// 火神の剣(クリ攻撃数アッパー中のバフ)
		EXATTACK_SWORD_BLACK,	// 幽神の剣(防御力ダウン中のバフ)
		DECK_RELOAD_DAMAGE	,	//[75]砂刑
		REDRAW_COST_UP		,	// 再抽選コストアップ
		ITEM_LOCK			,	// アイテム不可
		CARD_TYPE_LOCK,	// カード種別限定
		REDRAW_LOCK			,	// 再抽選不可
		LEVITATION			,	// 浮遊
		CHAIN_INACTIVE		,	// 連携無効化
		FLAME_SHIELD		,	// 炎星シールド
		ICE_SHIELD			,	// 凍星シールド
		THUNDER_SHIELD		,	// 雷星シールド
		WIND_SHIELD			,	// 風星シールド
		MAX_BLOCK_NORMAL	,	// 無星
		EXATTACK_GEMINI		,	// 双子神
		PARALYZE			,	// 麻痺
		MBP					,	// 魔力増幅
		SATANSOUL			,	// サタンソウル
		REBELLION			,	// 叛逆
		WATERHRLF			,	// 水腹
		WATERHRLF_ONCE		,	// 水腹
		ELECHOLDER			,	// 纏電
		ELECCHARGE			,	// 放電
		EXATTACK_ELFMAN		,	// エルフマン
		EXATTACK_THUNDER	,	// サンダー
		EXATTACK_CANA		,	// カナ
		UNDEAD				,	// 亡者
		CURS_SHIELD			,	// 禁術障壁
		MBP_SHIELD			,	// 幻想障壁
		GRIMOREHEART		,	// グリモワールハート
		COPY				,	// 幻体醇
		PSTUN				,	// まひがちな力
		AEGISHRLF_ONCE		,	// アイギスハルフ
		DODGE_STAY			,	// 回避居残り
		/// <summary>
		/// The entries after DODGE_STAY have no comments; DAMAGE_OVER_TIME_CUT is 107 and the eight
		/// NP_ members run 108 to 115.
		/// </summary>
		DAMAGE_OVER_TIME_CUT		,
		NP_ICE		,
		NP_FIRE		,
		NP_WIND		,
		NP_EARTH		,
		NP_METAL		,
		NP_WATER		,
		NP_LIGHT		,
		NP_DARK		,
		REGENE_HP		,
		/// <summary>
		/// REGENE_SP is the last member at 117; appending after it is the one place where no
		/// existing value moves.
		/// </summary>
		REGENE_SP		,
	}
}
