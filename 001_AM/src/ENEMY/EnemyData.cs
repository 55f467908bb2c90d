using System.Collections.Generic;
using UnityEngine;

namespace ENEMY
{
    /// <summary>
    /// Enemy-only part of a combatant: how it looks, and the actions it draws from.
    /// </summary>
    [System.Serializable]
    public class EnemyData
    {
        public EENEMYID eENEMYID;
        public string Name;
        public EENEMYTYPE eNEMYTYPE;
        public ESIZE eSIZE;

        public Sprite ImgEnemy;
        public RuntimeAnimatorController Ac_Enemy;
        public float FXadjustX;
        public float FXadjustY;
        public Vector3 ShadowAdjust;
        public float ShadowWinth;

        public List<ActionListEX> ActionListEXs = new List<ActionListEX>();

        /// <summary>
        /// Magics of the action drawn last, used one per turn.
        /// </summary>
        public List<MAGIC.EMAGICID> eMAGICIDs = new List<MAGIC.EMAGICID>();
        public int ACTION_COUNT;
        public bool NOTINTERCEPT;

        /// <summary>
        /// Fills this from the master entry, with fresh action entries that no action has used
        /// yet. Enemies flagged GIMMICK_SHORT_FLG act from their team list in MULTI quests, and in
        /// MUGEN quests with two or more characters; otherwise from the common list.
        /// </summary>
        public void InitEnemyData(Enemy enemy)
        {
            SetMasterData(enemy);

            List<ActionList> actionLists = enemy.ActionList;
            if (enemy.GIMMICK_SHORT_FLG)
            {
                SaveData saveData = SingletonMonoBehaviour<GameManager>.Ins.GetSaveData();
                switch (saveData.currentDungeon.eQUESTTYPE)
                {
                    case QUEST.EQUESTTYPE.MULTI:
                        actionLists = enemy.ActionListMulti;
                        break;
                    case QUEST.EQUESTTYPE.MUGEN:
                        if (2 <= saveData.charaDatas.Count)
                        {
                            actionLists = enemy.ActionListMulti;
                        }
                        break;
                }
            }

            ActionListEXs = new List<ActionListEX>();
            foreach (ActionList actionList in actionLists)
            {
                ActionListEX actionListEX = new ActionListEX();
                actionListEX.NAME = actionList.NAME;
                actionListEX.TOTALMAG = actionList.TOTALMAG;
                actionListEX.PROB = actionList.PROB;
                actionListEX.UniqActionFlg = actionList.UniqActionFlg;
                actionListEX.NOTINTERCEPT = actionList.NOTINTERCEPT;
                actionListEX.ePATTERN = actionList.ePATTERN;
                actionListEX.CONDITIONS = actionList.CONDITIONS;
                actionListEX.MAGICIDs = actionList.MAGICIDs;
                actionListEX.ACTION_COUNT = actionList.ACTION_COUNT;
                actionListEX.DoActionFlg = false;
                ActionListEXs.Add(actionListEX);
            }
        }

        /// <summary>
        /// Fills this from the master entry but keeps the saved action entries, so actions
        /// already used stay used.
        /// </summary>
        public void ResumeInitEnemyData(Enemy enemy, List<ActionListEX> aexs)
        {
            SetMasterData(enemy);
            ActionListEXs = aexs;
        }

        void SetMasterData(Enemy enemy)
        {
            eENEMYID = enemy.ID;
            Name = enemy.NAME;
            eNEMYTYPE = enemy.eNEMYTYPE;
            eSIZE = enemy.eSIZE;
            ImgEnemy = enemy.IMGENEMY;
            Ac_Enemy = enemy.AC_ENEMY;
            FXadjustX = enemy.FXadjustX;
            FXadjustY = enemy.FXadjustY;
            ShadowAdjust = enemy.SHADOW_ADJUST;
            ShadowWinth = enemy.SHADOWWIDTH;
            eMAGICIDs = new List<MAGIC.EMAGICID>();
            ACTION_COUNT = 0;
            NOTINTERCEPT = false;
        }
    }
}
