/*
 * Defines the serializable enemy master record and its action entries, edited in the Unity
 * inspector and kept in EnemyMaster's list. Enemy carries display, stat, drop and weakness data
 * plus two ActionList lists, and ActionListEX adds a DoActionFlg to an action entry.
 */
using System.Collections.Generic;
using UnityEngine;
using ITEM;
using static SaveData;
using System.Text.Json.Serialization;

namespace ENEMY
{
    [System.Serializable]
    public class Enemy
    {
        [Header("ライブラリに表示用スケール設定")]
        public Vector3 LIB_SCALE = new Vector3(1, 1, 1);
        public Sprite IMGENEMY;
        public EENEMYID ID;
        public EENEMYID CONVERT_ID;
        public string NAME;
        public int HP;
        public int ATK;
        public int DEF;
        public bool LIBRARY_HIDDEN_FLG = false;
        public RuntimeAnimatorController AC_ENEMY;
        public List<COMDATA.WeakCrush> WEAKCRUSHs = new List<COMDATA.WeakCrush>();
        public List<COMDATA.WeakElement> WEAKELEMENTs = new List<COMDATA.WeakElement>();
        public Vector3 MASK_OFFSET;
        public Vector2 MASK_SIZE;
        public Vector3 MASK_SCALE;
        public ENEMYRACE eNEMYRACE;
        public EENEMYTYPE eNEMYTYPE;
        public float SHADOWWIDTH = 1;
        public ESIZE eSIZE;
        public float FXadjustY;
        public float FXadjustX;
        /// <summary>
        /// ライブラリ表示順序
        /// </summary>
        public int LID;
        public int DROP_DP;
        public int DROP_J;
        public int MP;
        public int MPGAIN;
        public int SPD;
        public int LUC;
        public int ACTIONS;
        /// <summary>
        /// Field initializers only seed new entries; values already serialized on an asset keep
        /// their stored numbers.
        /// </summary>
        public int MAXBREAK = 10;
        public int BREAKINTERVAL = 2;

        public ITEM.Item DROP_ITEM_N;
        public ITEM.Item DROP_ITEM_R;
        public ITEM.Item DROP_ITEM_SR;
        public ITEM.Item DROP_ITEM_UR;
        public Vector3 SCALE = Vector3.zero;
        public UnityEngine.Vector3 SHADOW_ADJUST;
        public bool SHADOW = true;
        public UnityEngine.Vector3 ENEMY_STATUS_POS;
        public int BREAK;
        public float PIVOT;
        public ENEMY.EBODYTYPE BODYTYPE;
        public bool GIMMICK_SHORT_FLG;
        [Header("敵の行動条件リスト")]
        public int AL_TOTAL;
        public List<ActionList> ActionList;
        [Header("敵の行動条件リスト")]
        public int MAL_TOTAL;
        public List<ActionList> ActionListMulti;

        [Header("開幕バフリスト")]
        public List<BU.BuffDebuffIndividualData> START_BUFFDEBUFF;

        [Header("演出用エフェクト")]
        public GameObject SelfFX;

        /// <summary>
        /// This is a shallow copy: the clone shares ActionList, ActionListMulti, the weakness lists
        /// and START_BUFFDEBUFF with the source.
        /// </summary>
        public Enemy Clone() { return (Enemy)this.MemberwiseClone(); }
    }


    #region [アクションリスト]
    [System.Serializable]
    public class ActionListEX : ActionList
    {
        public bool DoActionFlg;
    }

    [System.Serializable]
    public class ActionList
    {
        /// <summary>
        /// EnemyMaster.OnValidate rewrites NAME and TOTALMAG, so hand edits to them are replaced.
        /// </summary>
        public string NAME;
        public int TOTALMAG;
        public int PROB = 10;
        public bool UniqActionFlg = false; //抽選に関わらず必ず行動
        //ブロック出来ないか
        public bool NOTINTERCEPT = false;


        public EPATTERN ePATTERN;

        public float CONDITIONS;

        public List<MAGIC.EMAGICID> MAGICIDs;

        /// <summary>
        /// EnemyMaster.CheckAL logs an entry whose MAGICIDs count is not a multiple of
        /// ACTION_COUNT; e.g. 4 magics with ACTION_COUNT 3 leave a remainder of 1.
        /// </summary>
        public int ACTION_COUNT = 1;


    }
    #endregion

}
