using UnityEngine;
namespace AUDIO
{
	/// <summary>
	/// Sound-effect IDs. Only NONE and the anchored members (300, 500, 600, 800, 1000, 1200) have
	/// fixed values. Every other member is the previous value plus one, so inserting or removing a
	/// line renumbers everything after it, up to the next anchor. Unity stores enum fields as their
	/// integer, so such a shift changes which sound serialized data plays.
	/// </summary>
	public enum ESE
	{
		NONE				= 0,
		START				,		// ゲームスタート
		SELECT				,		// ボタン選択
		OK					,		// 決定
		CANCEL				,		// キャンセル
		ERROR				,		// エラー
		ALERT				,		// アラート
		REWARD				,		// リワード
		LACRIMA_GET			,		// ラクリマ取得
		LACRYMA_CRUSH		,		// ラクリマ結晶化
		TRESURE_OPEN		,		// 宝箱オープン
		TRESURE_GET			,		// 宝箱取得
		BONFIRE				,		// 篝火
		EVENT				,		// イベント
		TRAP				,		// 罠
		SHOP				,		// ショップ
		MONEY				,		// お金
		MONEY_LARGE			,		// お金(大)
		ENEMY_ROAR			,		// 敵現る
		BOSS_ROAR			,		// ボス現る
		DUST				,		// 土煙
		BOOK_OPEN			,		// 本を開く
		BOOK_PAGE			,		// 本をめくる
		BOOK_CLOSE			,		// 本を閉じる
		BOOK_STAND			,		// 本を置く
		PIECE_LANDING		,		// コマの着地
		PIECE_JUMPING		,		// コマがジャンプ
		WRITING				,		// 書く
		JINGLE				,		// ジングル
		BAG_OPEN			,		// バック開く
		BAG_CLOSE			,		// バッグ閉じる
		MAGIC_SELECT		,		// 魔法選択時
		MAGIC_CANCEL		,		// 魔法選択時キャンセル
		ACTION				,		// 行動開始
		GUARD				,		// ガード
		POTION				,		// ポーション
		HEAL				,		// 回復
		CURE				,		// 状態異常回復
		RESURRECT			,		// 復活
		ROOM_BRON			,		// バロン
		MAGIC_INSERT		,		// 空きスロットに魔法を入れる
		MAGIC_UPDATE		,		// 魔法更新
		STATUS_COMMIT		,		// ステータスコミット
		STATUS_RESET		,		// ステータスリセット
		ABILITY_COMMIT		,		// 魔法アビリティポイント確定時
		BATTLE_START		,		// バトル開始
		BATTLE_END			,		// バトル終了
		STEP_A				,		// 歩行A
		STEP_B				,		// 歩行B
		STEP_C				,		// 歩行C
		LANDING_A			,		// 着地A
		LANDING_B			,		// 着地B
		LANDING_C			,		// 着地C
		JUMPING_A			,		// 跳躍A
		JUMPING_B			,		// 跳躍B
		JUMPING_C			,		// 跳躍C
		ASSIST				,		// アシスト
		BACK_SWISH			,		// 空振り
		TIMING_S			,		// タイミング(小)
		TIMING_M			,		// タイミング(中)
		TIMING_L			,		// タイミング(大)
		TIMING_XL			,		// タイミング(特大)
		LACRIMA_CRUSH_S		,		// ラクリマ結晶化(小)
		LACRIMA_CRUSH_M		,		// ラクリマ結晶化(中)
		LACRIMA_CRUSH_L		,		// ラクリマ結晶化(大)
		LACRIMA_CRUSH_XL	,		// ラクリマ結晶化(特大)
		EVENT_START			,		// イベント開始
		EVENT_END			,		// イベント終了
		REST_HEAL			,		// 休憩(HP回復)
		SHOP_PURCHASE		,		// ショップ購入
		ABILITY_COMMIT_STAR	,		// 星座追加時
		MAGIC_GROW			,		// 魔法成長時(魔法ギルから)
		RESULT_BONUS		,		// リザルト(ボーナス)
		RESULT_BONUS_TOTAL	,		// リザルト(ボーナス最終)
		DECISION			,		// 決る(星魔法)
		DUNGEON_ENTRY		,		// ダンジョンに潜る
		AMULET_EQUIP		,		// 御守り装着
		MONSTER_HOWLING_A	,		// 咆哮A
		MONSTER_HOWLING_B	,		// 咆哮B
		MONSTER_HOWLING_C	,		// 咆哮C
		MONSTER_BANISH_A	,		// 御払いA
		MONSTER_BANISH_B	,		// 御払いB
		MONSTER_BANISH_C	,		// 御払いC
		MONSTER_QUAKE_A		,		// 地震A
		MONSTER_QUAKE_B		,		// 地震B
		MONSTER_QUAKE_C		,		// 地震C
		SLIP_A				,		// 滑るA
		SLIP_B				,		// 滑るB
		SLIP_C				,		// 滑るC
		DROP_A				,		// 落下A
		DROP_B				,		// 落下B
		DROP_C				,		// 落下C
		GATE_OPEN			,		// ゲート出現
		GATE_WARP			,		// ゲートワープ
		GATE_CLOSE			,		// ゲート閉じる
		DUNGEON_RESULT_SUCCESS,		// ダンジョンをクリア
		DUNGEON_RESULT_FAILURE,		// ダンジョン失敗
		LANTERN_LIGHTNING	,		// 灯籠から雷
		/// <summary>
		/// This is the last member of the block that starts at START = 1, and its value is 98. New
		/// members here must stay below 300, or they silently share a value with BATTLE_GUARD,
		/// which C# allows without error.
		/// </summary>
		DUNGEON_FLOOR_CLEAR	,
		BATTLE_GUARD		= 300,	// バトルのガード音
		/// <summary>
		/// BATTLE_GUARD_BREAK is 301 and BATTLE_DODGE is 302.
		/// </summary>
		BATTLE_GUARD_BREAK	,		// バトルのガードブレイク音
		BATTLE_DODGE		,		// バトルの回避音
		ENV_BONFIRE			= 500,	// 環境音(篝火)
		/// <summary>
		/// COMBO_CHANCE through DEBUFFBLOCK run from 600 to 608; se_grab_rare is 801.
		/// </summary>
		COMBO_CHANCE		= 600,
		COMBO_SUCCESS		,
		COMBO_HIT			,
		CRITICAL			,
		WIN					,
		LOSE				,
		RESULT				,
		DODGE				,
		DEBUFFBLOCK			,		// テスタロッサだけデバフ防御で発生するのでギミックを判定に組み込む。
		se_grab_common		= 800,
		se_grab_rare,
		/// <summary>
		/// This block runs from 1000 to se_btl_Tolnad at 1051, so it can grow only up to 1199
		/// before it collides with se_btl_step.
		/// </summary>
		se_btl_buff			= 1000,
		se_btl_debuff,
		se_btl_heal,
		se_btl_lantern_s,
		se_btl_hit_s,
		se_btl_hit_m,
		se_btl_hit_l,
		se_btl_guard,
		se_btl_block,
		se_btl_block_break,
		se_btl_sword_hit_s,
		se_btl_sword_hit_m,
		se_btl_sword_hit_l,
		se_btl_slash_s,
		se_btl_slash_m,
		se_btl_slash_l,
		se_btl_charge_armor,
		se_btl_charge_fire_s,
		se_btl_charge_fire_m,
		se_btl_charge_fire_l,
		se_btl_fire_beam_s,
		se_btl_fire_beam_m,
		se_btl_fire_beam_l,
		se_btl_explosion_s,
		se_btl_explosion_m,
		se_btl_explosion_l,
		se_btl_thunder_m,
		se_btl_thunder_l,
		se_btl_water,
		se_btl_summon,
		se_btl_charge_form,
		se_btl_earth,
		se_btl_magic,
		se_btl_wind,
		se_btl_ice_burst_s,
		se_btl_ice_burst_m,
		se_btl_ice_burst_l,
		se_btl_ice_light,
		se_btl_ice_shield,
		se_btl_charge_ice_m,
		se_btl_charge_ice_l,
		se_btl_dodge,
		se_btl_body_hard,
		se_btl_body_metal,
		se_btl_dash,
		se_adv_lamp,
		se_adv_teleport,
		se_adv_teleport_cast,
		se_adv_zoomin,
		se_adv_zoomout,

		se_btl_back,
		se_btl_Tolnad,
		/// <summary>
		/// This block runs from 1200: RESULT_SOLO is 1210 and se_btl_Action_decision is 1212.
		/// </summary>
		se_btl_step = 1200,
		se_btl_landing,
		se_btl_twinkl,
		se_btl_howling,
		se_btl_boss_landing,
		se_btl_Crit,
		se_adv_omage,
		se_btl_vanish,
		se_btl_rush,
		se_logo,
		RESULT_SOLO,						// リザルト個人処理
		RESULT_MULTI,						// リザルトマルチ
		se_btl_Action_decision,				//アクション　っぽいやつ
	}
}
