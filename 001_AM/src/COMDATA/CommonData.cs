/*
 * Gathers shared constants and static direction offsets in the static CommonData class, plus plain
 * data holders used by other code. These holders cover volume effect settings, turn order and
 * display sequence entries, selected and assist magic records, buff/debuff entries, weakness
 * pairs, lacryma costs and talk parameters. None of these types has logic beyond the shallow Clone
 * on BUFFDEBUFF, so other code fills and reads their fields. Types marked Serializable can be
 * stored by Unity's serializer, so changes to their fields or enums affect stored data.
 */
using System.Collections.Generic;
using UnityEngine;
using BU;
using COMDATA;
using ENEMY;
using LA;
using CHAR;


namespace COMDATA
{
    #region　[共通データ]
    public static class CommonData
    {
        #region [定数]
        //商店売り出しの商品数
        public const int SHOPSALESMAX = 6;
        public const int MAX_PT_MEMBER = 3;
        public const int MaxMP = 20;
        public const int JwelMAX = 999999;
        public const int LacrimaMAX = 9999;
        public const int RankMax = 121;
        /// <summary>
        /// RankMax_ is RankMax minus one, 120, and as a constant expression it follows any change
        /// to RankMax.
        /// </summary>
        public const int RankMax_ = RankMax - 1;
        public const int LantanMax = 99;
        public const int MagicSlotMax = 20;
        public const int CommandMax = 4;
        public const int CommandMatrixMax = 25;
        public const float Step_X = 60f;
        public const float Step_Y = 30f;
        /// <summary>
        /// The negative steps mirror Step_X and Step_Y, giving -60 and -30.
        /// </summary>
        public const float Step_X_M = -Step_X;
        public const float Step_Y_M = -Step_Y;
        public const int BUFFDEBUFF_INIT = -1;
        public const int ABILITY_MATRIX_DEFAULT = 13;
        #endregion

        #region [値を持つ静的フィールド]
        /// <summary>
        /// Each vector takes one sign of each step: N is (60, 30), E (60, -30), W (-60, 30) and S
        /// (-60, -30). They are static but not readonly, so any code can reassign them for the
        /// whole program.
        /// </summary>
        public static Vector2 RoomDataPos_N = new Vector2(Step_X, Step_Y);
        public static Vector2 RoomDataPos_E = new Vector2(Step_X, Step_Y_M);
        public static Vector2 RoomDataPos_W = new Vector2(Step_X_M, Step_Y);
        public static Vector2 RoomDataPos_S = new Vector2(Step_X_M, Step_Y_M);

        #endregion
    }
    #endregion

    #region [ボリューム演出パラメータ]
    [System.Serializable]
    public class VolumeParm
    {
        /// <summary>
        /// Unity serializes enum fields by integer value. The eight CHANGE entries are 0 to 7, the
        /// KEEP entries 8 to 15 and E_KEEP_CUSTOMPROFILE is 16, so inserting or reordering members
        /// shifts stored choices.
        /// </summary>
        public enum EVOLUME
        {
            E_CHANGE_BLOOM,
            E_CHANGE_CHROMATICABERRATION,
            E_CHANGE_DEPTHOFFIELD,
            E_CHANGE_FILMGRAIN,
            E_CHANGE_LENSDISTORTION,
            E_CHANGE_MOTIONBLUR,
            E_CHANGE_PANINIPROJECTION,
            E_CHANGE_VIGNETTE,

            E_KEEP_BLOOM,
            E_KEEP_CHROMATICABERRATION,
            E_KEEP_DEPTHOFFIELD,
            E_KEEP_FILMGRAIN,
            E_KEEP_LENSDISTORTION,
            E_KEEP_MOTIONBLUR,
            E_KEEP_PANINIPROJECTION,
            E_KEEP_VIGNETTE,
            //指定プロファイルを使用する場合
            E_KEEP_CUSTOMPROFILE,
        }

        public EVOLUME eVOLUME;
        public Color VolumeColor;
        public float ChangeWait;
        public float KeepWait;
        public float KeepValue;
        public UnityEngine.Rendering.VolumeProfile CustomProfile;
    }
    #endregion

    #region [表示シーケンス]
    public class CoSEQ
    {
        public ECHARATYPE eCHARATYPE;

        public int SEQ;
        /// <summary>
        /// ASEQ starts as an empty list on each instance, so entries can be added without a null
        /// check.
        /// </summary>
        public List<SelectMagic> ASEQ = new List<SelectMagic>();
        public double SPD;
        // 時間を記録
        public System.DateTime StandByTime;
    }
    #endregion

    #region [行動順序リスト]
    public class OrderList
    {
        public ECHARATYPE eCHARATYPE;

        public int Seq;
        public int Spd;
        public int Adjust;
        public ECHARAID PID;
        public EENEMYID EID;
        public GameObject OrderObject;
        public bool UpdateFlg;
        public bool TurnEndFlg;
    }
    #endregion

    #region　[アシストマジックデータ]
    public class AssistMagic
    {
        // コマンド
        public COMMANDID cOMMANDID;
        //魔法ID
        public MAGIC.EMAGICID mAGICID;
        // 有効か
        public bool currentTargetFlg;
        public int CTPartySEQ;
        public int CTEnemySEQ;
    }
    #endregion

    #region [マジックデータ]
    public class SelectMagic
    {
        // コマンド
        public COMMANDID cOMMANDID;
        //マジック
        public MAGIC.Magic magic;
        //ターゲットするスキル（先制などで必要）
        public ECHARATYPE currentTarget = ECHARATYPE.ENEMY;
        // UID
        public int UID;
        public int CTPartySEQ;
        public int CTEnemySEQ;
        public GameObject ActionMessage;
        /// <summary>
        /// specialMagicIces and exMagic are created per instance, while magicSlotData, CardObject
        /// and cmdFieldMagicDatas start null and need a check before use.
        /// </summary>
        public List<MAGIC.SpecialMagicEx> specialMagicIces = new List<MAGIC.SpecialMagicEx>();
        public MAGIC.ExMagic exMagic = new MAGIC.ExMagic();
        public MAGIC.MagicSlotData? magicSlotData = null;
        public GameObject? CardObject;
        public bool ComboSuccessFlag;
        public int ComboValue;
        // 経過ターン
        public int ElapsedTurn;
        //ログ作る時用
        public int MpCost;
        public int SelectNum;
        public int TotalSelectNum;
        //対象出来る魔法の回数
        public int BattleValue;

        //コマンドによってとりうるフィールド魔法
        public List<MAGIC.CmdFieldMagicData>? cmdFieldMagicDatas;

        // 自傷か
        public bool SelfHarmFlg;

        //ギミック魔法か
        public bool GimmickFLG;

        // ブロックさせる回数
        public int BlockValue;
        // ブロックした場合、元のUIDを入れる
        public int OriginalUID;

    }
    #endregion

    #region　[バフデバフクラス]
    [System.Serializable]
    public class BUFFDEBUFF
    {
        public EBUFFDEBUFFID ID;
        public EBUFFCATEGORY CATEGORY;
        public EENDTYPE ENDTYPE;
        public List<COMMANDID> DISABLECOMMANDIDs = new List<COMMANDID>();
        //　ギミック用
        public GIMMICK.BattleGimmickCondition battleGimmick;

        public EVALUTYPE_BUFFDEBUFF vALUTYPE;
        public bool PermanenceFlg;
        public int TURN;
        public bool GimickFinish;
        public bool ValueViewFlg;
        public float Value;
        public bool CAN_NOT_CANCELED_FLG;
        public bool GIMMICK_FX;

        public int UID;

        //外部から付与したバフデバフ
        public bool ExUse;

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares DISABLECOMMANDIDs with the source;
        /// adding to or removing from it on a clone also changes the original.
        /// </summary>
        public BUFFDEBUFF Clone() { return (BUFFDEBUFF)this.MemberwiseClone(); }
    }
    #endregion

    #region　[ユニット状態異常クラス
    public class WeakElement
    {
        /// <summary>
        /// Pairs one weakness kind with one element; CharaData takes the whole list from the Enemy
        /// record by reference.
        /// </summary>
        public EWEAK eWEAK;
        public EELEMENT eELEMNT;
    }
    public class WeakCrush
    {
        public EWEAK eWEAK;
        public ECRUSH eCRUSH;
    }
    #endregion

    #region [解放格納時に必要なラクリマID]
    [System.Serializable]
    public class ELACRIMACOST
    {
        public ELACRIMAID ELACRIMAID;
        public int COST;
    }
    #endregion

    #region[トーク用パラメータ]
    [System.Serializable]
    public class TalkPrm
    {
        public string MSG;
        public ETALK_ANIME_TYPE eTALK_ANIME_TYPE;
        public float WITE;
        // 文字の表示順
        public int SORTINGORDER;
    }
    #endregion

}
