using UnityEngine;
using System;
using COMDATA;
using System.Collections.Generic;
/// <summary>
/// 実績
/// </summary>
namespace ACH
{
    /// <summary>
    /// 情報クラス
    /// </summary>
    [Serializable]
    public class Achieve
    {
        /// <summary>
        /// 実績ID
        /// </summary>
        public EACHIEVE ID;

        /// <summary>
        /// 実績名
        /// </summary>
        public string NAME;

        /// <summary>
        /// 画像（スプライト）
        /// </summary>
        public Sprite ICON;
        /// <summary>
        /// 画像のY位置補正
        /// </summary>
        public float ICON_ADJUST_Y;
        /// <summary>
        /// 画像（大きさ変更）
        /// </summary>
        public Vector2 ICON_SIZE = Vector2.zero;
        /// <summary>
        /// アチーブ表示条件
        /// </summary>
        [Header("アチーブ表示条件（アチーブに一覧への表示条件があればここで指定）")]
        public CUT.ECUTID eCUTID_VIEW_CONDITION;
        /// <summary>
        /// アチーブの種類
        /// </summary>
        [Header("アチーブの種類（アミュレット、討伐数、魔法収集数などの種別）")]
        public ECONDITION eCONDITION;
        /// <summary>
        /// キャラ別チェック
        /// </summary>
        [Header("キャラ別アチーブ対応（QUEST_RECORDクエストの達成数だけ対応）")]
        public bool CHARACTERFLG;
        /// <summary>
        /// メインクエスト
        /// </summary>
        public bool MAINQUEST;
        /// <summary>
        /// ランク別の取得条件
        /// </summary>
        [Header("アチーブ取得条件")]
        public List<AchieveRankValue> RankValue;
    }

    /// <summary>
    /// ランク付けようクラス
    /// </summary>
    [Serializable]
    public class AchieveRankValue
    {
        /// <summary>
        /// クリアー条件以上の定数
        /// ECONDITIONによって意味が変わる
        /// </summary>
        [Header("アチーブ条件のバリュー")]
        public int Value;
        /// <summary>
        /// カットシーン識別のID
        /// </summary>
        [Header("ECONDITIONがCUT_SCENEだけ有効")]
        public CUT.ECUTID ECUTID;
        /// <summary>
        /// カットシーンID配列
        /// </summary>
        [Header("ECONDITIONがCUT_SCENE_ALLだけ有効")]
        public List<CUT.ECUTID> ECUTIDs;

        /// <summary>
        /// 難易度
        /// </summary>
        [Header("ECONDITIONがQUEST_RECORDだけ有効")]
        public DIFF.EDEFFID eDEFFID;

        /// <summary>
        /// クエストID
        /// </summary>
        [Header("ECONDITIONがQUEST_RECORDだけ有効")]
        public QUEST.EQUESTID eQUESTID;

        /// <summary>
        /// クエストタイプ
        /// </summary>
        [Header("ECONDITIONがQUEST_RECORDだけ有効")]
        public QUEST.EQUESTTYPE eQUESTTYPE;

        /// <summary>
        /// キーは実績ページに確認すること
        /// </summary>
        [Header("獲得時、STEAMで登録される実績のKEY")]
        public string STEAM_ACHIVE_KEY;

        /// <summary>
        /// 獲得によって与えられるアミュレットID
        /// </summary>
        [Header("アチーブ実績のアミュレットID")]
        public AMULET.EAMULETID REWARD_AMURET_ID;

        /// <summary>
        /// 獲得によって与えられる魔法ID
        /// </summary>
        [Header("アチーブ実績の魔法ID")]
        public MAGIC.EMAGICID REWARD_MAGIC_ID;
        /// <summary>
        /// クローン
        /// </summary>
        public AchieveRankValue Clone()
        {
            // This is a shallow copy. The clone shares the ECUTIDs list with the original, so
            // changes to that list affect both unless a new list is assigned.
            var clone = (AchieveRankValue)this.MemberwiseClone();
            return clone;
        }
    }
}
