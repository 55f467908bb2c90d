/*
 * Holds one battle participant, enemy or player, as public fields filled by init methods rather
 * than a constructor. InitEnemyStatus copies stats and weakness lists from an Enemy record and
 * passes that record to enemyData. InitPlayerStatus copies stats from the player's currentLacryma
 * and keeps the PlayerData reference. Both derive Pos from ePOS, create a new buff list and
 * GuardMagic, and start current HP and MP at the base values. CopyCurrentLacrima snapshots another
 * character into a MemoryLacryma, and GetCriticalProb totals critical buffs.
 */
using System.Collections.Generic;
using COMDATA;
using ENEMY;
using UnityEngine;
using UnityEngine.UI;
using BU;
using DG.Tweening;
using LA;
using ABILITY;
using System;
using System.Text.Json.Serialization;


namespace CHAR
{
    #region　[キャラクタークラス]
    [System.Serializable]
    public partial class CharaData
    {
        #region　[コンストラクタのような初期化メソッド]
        // 敵
        public void InitEnemyStatus(Enemy enemy, EPOS epos, int seq, bool ELflg)
        {
            // Fields not set here, such as DeathFlg, TurnEndFlg and currentSkip, keep whatever
            // value the instance already held.
            this.SEQ = seq;
            this.eCHARATYPE = ECHARATYPE.ENEMY;

            this.currentHp = enemy.HP;
            this.currentMp = enemy.MP;
            this.BreakTurn = 0;
            this.Hate = 0;

            this.Hp = enemy.HP;
            this.Mp = enemy.MP;
            this.MpGain = enemy.MPGAIN;
            this.Atk = enemy.ATK;
            this.Def = enemy.DEF;
            this.Spd = enemy.SPD;
            this.Luc = enemy.LUC;

            // These lists are assigned by reference, not copied, so the character shares them with
            // the Enemy record and with every other character built from that record.
            this.WEAKCRUSHs = enemy.WEAKCRUSHs;

            this.WEAKELEMENTs = enemy.WEAKELEMENTs;

            this.ePOS = epos;
            // Pos is computed from ePOS only here; if ePOS changes later, Pos must be recomputed
            // the same way or the two disagree.
            this.Pos = PositionManager.GetPOS(this.ePOS);

            this.Enemy_Link_Death_Flg = ELflg;

            // A new empty list, so no buffs carry over from earlier use and GetCriticalProb starts
            // at 0.
            this.BuffDEBuffs = new List<BUFFDEBUFF>();

            // ガード魔法を設定
            GuardMagic = new GuardMagic();
            GuardMagic.initializeGuardMagic();

            this.GuardFlg = false;

            this.bODYTYPE = enemy.BODYTYPE;

            this.battleGimmick = null;

            // enemyData already exists from its field initializer. InitEnemyStatusResume hands
            // saved ActionListEX entries to the resume variant on the same object.
            this.enemyData.InitEnemyData(enemy);
        }

        public void InitEnemyStatusResume(Enemy enemy, List<ActionListEX> aexs)
        {
            this.enemyData.ResumeInitEnemyData(enemy, aexs);
        }

        // プレイヤー
        public void InitPlayerStatus(PlayerData playerData, EPOS epos, int seq)
        {
            this.SEQ = seq;
            this.eCHARATYPE = ECHARATYPE.PLAYER;

            this.currentHp = playerData.currentLacryma.Hp;
            this.currentMp = playerData.currentLacryma.Mp;
            this.BreakTurn = 0;
            this.Hate = 0;
            // Unlike the enemy path, the skip, redraw and received-damage counters are reset here,
            // while the weakness lists, body type and gimmick are not set.
            this.currentSkip = 0;
            this.currentRedraw = 0;
            this.prevReciveAttackCount = 0;
            this.prevReciveBlockDamage = 0;

            this.Hp = playerData.currentLacryma.Hp;
            this.Mp = playerData.currentLacryma.Mp;
            this.MpGain = playerData.currentLacryma.MpGain;
            this.Atk = playerData.currentLacryma.Atk;
            this.Def = playerData.currentLacryma.Def;
            this.Spd = playerData.currentLacryma.Spd;
            this.Luc = playerData.currentLacryma.Luc;

            this.ePOS = epos;
            this.Pos = PositionManager.GetPOS(this.ePOS);

            this.BuffDEBuffs = new List<BUFFDEBUFF>();


            //ラクリマのデータ
            this.PlayerData = playerData;

            GuardMagic = new GuardMagic();
            GuardMagic.initializeGuardMagic();

            this.Enemy_Link_Death_Flg = false;

            this.GuardFlg = false;

        }

        // ラクリマの初期値代入（静的にメソッドを使用したいからメソッドを引数でメソッドを使用したいラクリマデータを渡している）
        public MemoryLacryma CopyCurrentLacrima(CharaData charaData)
        {
            // 戻りのラクリマ
            MemoryLacryma wk = new MemoryLacryma();

            // 編成先のステータス
            CharaData charaWK = charaData;

            // 最終引数のラクリマの各種ステータスを取得
            wk.Hp = charaWK.Hp;
            // Stats come from the CharaData fields, while the lists come from
            // PlayerData.currentLacryma; the method reads only its argument, never this instance.
            wk.Mp = charaWK.Mp;
            wk.MpGain = charaWK.MpGain;
            wk.Atk = charaWK.Atk;
            wk.Def = charaWK.Def;
            wk.Spd = charaWK.Spd;
            wk.Luc = charaWK.Luc;
            // The new MemoryLacryma's lists are filled with Add and never created here, so its
            // constructor must create them.
            foreach (EABILITID abilityid in charaWK.PlayerData.currentLacryma.AbilityIds)
            {
                wk.AbilityIds.Add(abilityid);
            }
            foreach (AbilityMatrix abilityMatrix in charaWK.PlayerData.currentLacryma.AbilityMatrices)
            {
                wk.AbilityMatrices.Add(abilityMatrix);
            }
            foreach (MAGIC.MagicSlotData magData in charaWK.PlayerData.currentLacryma.MagicList)
            {
                //何回か編成した時のNEW表示を防ぐ
                magData.NewFlg = false;
                // NewFlg is cleared on the source slot object, and that same object is then added,
                // so the source and the copy share each MagicSlotData.
                wk.MagicList.Add(magData);
            }
            foreach (FlexChain flex in charaWK.PlayerData.currentLacryma.flexChains)
            {
                // Each FlexChain is rebuilt as a new object, so editing the copy's chains does not
                // change the source's chains.
                FlexChain wkfc = new FlexChain();
                wkfc.eABILITID = flex.eABILITID;
                wkfc.magicId_A = flex.magicId_A;
                wkfc.magicId_B = flex.magicId_B;
                wk.flexChains.Add(wkfc);
            }
            foreach (MAGIC.EMAGICID id in charaWK.PlayerData.currentLacryma.bookCover.eMAGICIDs)
            {
                wk.bookCover.eMAGICIDs.Add(id);
            }
            foreach (EABILITID ai in charaWK.PlayerData.currentLacryma.bookCover.EABILITIDs)
            {
                wk.bookCover.EABILITIDs.Add(ai);
            }

            return wk;
        }


        #endregion


        #region　[継承クラス][プロパティ]
        /// <summary>
        /// キャラクターID
        /// </summary>
        public int SEQ;

        /// <summary>
        /// キャラクタータイプ
        /// </summary>
        public ECHARATYPE eCHARATYPE;

        public int currentHp;
        public int currentMp;
        public int Hp;
        public int Mp;
        public int MpGain;
        public int Atk;
        public int Def;
        public int Spd;
        public int Luc;
        public List<WeakCrush> WEAKCRUSHs;
        public List<WeakElement> WEAKELEMENTs;
        /*ポジションの番号*/
        public EPOS ePOS;
        public Vector3 Pos;
        public int BreakTurn;
        public float Hate;
        /*バフデバフの個々の情報*/
        public List<BUFFDEBUFF> BuffDEBuffs;
        /*死亡の有無*/
        public bool DeathFlg;
        /*ターンスキップ用*/
        public bool TurnSkipFlg;
        /*仲間死亡時挙動*/
        public bool Enemy_Link_Death_Flg;
        public GuardMagic GuardMagic;
        public GameObject BDUIStatus;

        public bool TurnEndFlg;
        public bool GuardFlg;

        //体型
        public EBODYTYPE bODYTYPE;
        public bool SubAnimatorFlg;

        public GIMMICK.BattleGimmickCondition? battleGimmick;
        public bool GimmikFireFLG;

        #endregion

        #region [各フィールドのプロパティ]
        public PlayerData PlayerData = new PlayerData();
        public EnemyData enemyData = new EnemyData();
        public BlockPrm blockPrm = new BlockPrm();
        public DodgePrm dodgePrm = new DodgePrm();
        public ActionData actionData = new ActionData();

        //ブロック相殺用
        public int currentRedraw;
        public bool RedrawPlus;

        //ブックマーカー用
        public int bookmarkindex = -1;


        //ブロックや回避した時の次のダメージ累積用
        public int prevReciveBlockDamage;
        public int prevReciveAttackCount;
        //回避スキス用
        public int currentSkip;

        public CharaData Clone()
        {
            // This is a shallow copy: the clone shares BuffDEBuffs, GuardMagic, PlayerData,
            // enemyData and the other reference fields, so list edits show in both.
            return (CharaData)MemberwiseClone();
        }


        #endregion

        #region [バフデバフ]
        public float GetCriticalProb()
        {
            // Totals Value over the CRITICAL entries; e.g. 0.1 and 0.05 give 0.15, and no such
            // entry gives 0. BuffDEBuffs has no initializer, so an init method must run first.
            float wkprob = 0;
            foreach (COMDATA.BUFFDEBUFF wkbd in BuffDEBuffs)
            {
                if (wkbd.vALUTYPE == EVALUTYPE_BUFFDEBUFF.CRITICAL)
                {
                    wkprob += wkbd.Value;
                }
            }
            return wkprob;
        }

        #endregion

    }
    #endregion
}
