/*
 * Holds the master list of Magic definitions as a Unity asset, with tuning values for ESINGULAR
 * bonuses and a set of editor maintenance and export routines. Most routines walk MAGICs and
 * rewrite entries in place, for example rebuilding display names, forcing the first status commit
 * to match the main kind, numbering SEQ per character, or filling wait times from animation clip
 * lengths. The export routines build one CSV string in memory and hand it to textSave, which
 * writes a timestamped file. Names, descriptions and lookups come from the UtilityManager and
 * GameManager singletons through SingletonMonoBehaviour.Ins. ReplaceSe applies the serialized
 * ReplaceSeClips work list to MAGICs.
 */
using System.Collections.Generic;
using UnityEngine;
using CHAR;
using System;
using static MAGIC.MagicMaster;
using System.IO;
using COMDATA;
using System.Linq;

namespace MAGIC
{
    /// <summary>
    /// CreateAssetMenu lets the editor create this asset from the Masters/Magic menu, with Magic as
    /// the default file name.
    /// </summary>
    [CreateAssetMenu(fileName = "Magic", menuName = "Masters/Magic")]
    public class MagicMaster : ScriptableObject
    {
        // 魔法リスト.
        public List<Magic> MAGICs = new List<Magic>();
        [Tooltip("SINGULAR Crit増加量")]
        public float MAG_SINGULARG_CRITICAL_PROB = 0.1f;
        /// <summary>
        /// The list holds integer weights that, per the tooltip, feed the damage calculation of
        /// DAMAGE_BY_MP_VALUE magics; the calculation that reads them is elsewhere.
        /// </summary>
        [Tooltip("DAMAGE_BY_MP_VALUE のダメージ計算量の重み付")]
        public List<int> MAG_DAMAGE_WEIGHTING;
        [Tooltip("SINGULAR MPの軽減量加算量")]
        public int MAG_SINGULARG_MP = 0;

        [Tooltip("SINGULAR BUFFDEBUFF_TURN増加量")]
        public int MAG_SINGULARG_BUFFDEBUFF_TURN = 1;
        [Tooltip("SINGULAR BUFFDEBUFF_VALUE増加量")]
        public float MAG_SINGULARG_BUFFDEBUFF_VALUE = 2;
        [Tooltip("SINGULAR BUFFDEBUFF_VALUE_Fクリティカル効果・チェイン効果増加量")]
        public float MAG_SINGULARG_BUFFDEBUFF_VALUE_F = 0.1f;
        [Tooltip("SINGULAR BUFFDEBUFF_VALUE_Rリロード減少良")]
        public float MAG_SINGULARG_BUFFDEBUFF_VALUE_R = 0.01f;
        [Tooltip("SINGULAR クリティカル、回避、スタンのバフ確率増加量")]
        public float MAG_SINGULARG_BUFFDEBUFF_VALUE_PROB = 0.2f;
        [Tooltip("SINGULAR 発動確率増加量")]
        public float MAG_SINGULARG_BUFFDEBUFF_PROB = 0.2f;
        [Tooltip("SINGULAR 被ダメージ増加量")]
        public float MAG_SINGULARG_BUFFDEBUFF_DAMAGE = -15f;



        /// <summary>
        /// Each entry pairs an MP value with an ESINGULAR, a buff or debuff ID, a turn count and a
        /// value increment.
        /// </summary>
        [Tooltip("SINGULAR BUFFコスト別増加量")]
        public List<SingularBuffCOST> MAG_SINGULARG_BUFFsC = new List<SingularBuffCOST>();
        /// <summary>
        /// Serializable so Unity can show and store it in the inspector; Turn and Value start at
        /// -1.
        /// </summary>
        [System.Serializable]
        public class SingularBuff
        {
            public ESINGULAR eSINGULAR;
            public BU.EBUFFDEBUFFID eBUFFDEBUFFID;
            // 起動ターン
            public int Turn = -1;
            // バフデバフValue増分　0~100パーセントや1~3等の整数になる（ESINGULARごとに発動量は変わる）
            public float Value = -1;
        }
        /// <summary>
        /// Same shape as SingularBuff plus an MP key, which is what MAG_SINGULARG_BUFFsC is grouped
        /// by.
        /// </summary>
        [System.Serializable]
        public class SingularBuffCOST
        {
            public int MP = 0;
            public ESINGULAR eSINGULAR;
            public BU.EBUFFDEBUFFID eBUFFDEBUFFID;
            // 起動ターン
            public int Turn = -1;
            // バフデバフValue増分　0~100パーセントや1~3等の整数になる（ESINGULARごとに発動量は変わる）
            public float Value = -1;
        }
        [Tooltip("LAST_HIT_BOUNUSの軽減量加算量")]
        public int SINGULAR_MAG_LAST_HIT_BOUNUS = 0;
        [Tooltip("SINGULAR TURN_PROGRESS で上昇する威力の上昇値")]
        public float SINGULAR_TURN_PROGRESS_EFFECT;
        [Tooltip("FIRST_HIT_BOUNUSの軽減量加算量")]
        public int SINGULAR_MAG_FIRST_HIT_BOUNUS = 0;

        /// <summary>
        /// Unity calls OnValidate in the editor when the asset loads or a value changes in the
        /// inspector, so NAME is rebuilt each time. It is cleared first so repeated calls don't
        /// stack prefixes.
        /// </summary>
        public void OnValidate()
        {
            MAGICs.ForEach(m =>
            {
                m.NAME = "";
                // Enemy magics get no rarity tag; a rarity outside the four cases also leaves the
                // prefix empty.
                if (m.eCHARAID != ECHARAID.CH_Enemy)
                {
                    switch (m.RARITY)
                    {
                        case ERARITY.COMMON:
                            m.NAME = "【C】";
                            break;
                        case ERARITY.RARE:
                            m.NAME = "【R】";
                            break;
                        case ERARITY.SUPERRARE:
                            m.NAME = "【SR】";
                            break;
                        case ERARITY.ULTRARARE:
                            m.NAME = "【UR】";
                            break;
                    }
                }
                // The localized name is looked up with the magic's ID as key. For a RARE non-enemy
                // magic whose string is "X", NAME becomes "【R】X".
                m.NAME += SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, m.ID.ToString());
            });
        }

        /// <summary>
        /// Repairs inconsistent entries in place and logs each one by NAME.
        /// </summary>
        public void CheckError()
        {
            MAGICs.ForEach(mg =>
            {
                // The null and count guard keeps the [0] accesses below in range; magics with no
                // status commits skip this check.
                if(mg.STATUSCOMMITs != null && mg.STATUSCOMMITs.Count > 0 )
                {
                    // Each main kind requires a fixed first status: DMG needs ATK, BLOCK needs
                    // DEF, HEAL needs LUC. Other kinds are left as they are.
                    switch(mg.MAIN_MAGICKIND)
                    {
                        case EMAGICKIND.DMG:
                            if (mg.STATUSCOMMITs[0].STATUS != ESPSTATUS.ATK)
                            {
                                mg.STATUSCOMMITs[0].STATUS = ESPSTATUS.ATK;
                                UnityEngine.Debug.Log(mg.NAME + ":Error");
                            }
                            break;
                        case EMAGICKIND.BLOCK:
                            if (mg.STATUSCOMMITs[0].STATUS != ESPSTATUS.DEF)
                            {
                                mg.STATUSCOMMITs[0].STATUS = ESPSTATUS.DEF;
                                UnityEngine.Debug.Log(mg.NAME + ":Error");
                            }
                            break;
                        case EMAGICKIND.HEAL:
                            if (mg.STATUSCOMMITs[0].STATUS != ESPSTATUS.LUC)
                            {
                                mg.STATUSCOMMITs[0].STATUS = ESPSTATUS.LUC;
                                UnityEngine.Debug.Log(mg.NAME + ":Error");
                            }
                            break;
                    }
                }

                // Buff or debuff IDs are only allowed on BUFF, DEBUFF, SELF_BUFF and SELF_BUFF_ALL
                // sub kinds; on any other sub kind the list is emptied and the magic is logged.
                foreach (var mc in mg.MAGICKINDs)
                {
                    if(mc.eMAGIC_SUB_KIND != EMAGIC_SUB_KIND.BUFF && mc.eMAGIC_SUB_KIND != EMAGIC_SUB_KIND.DEBUFF && mc.eMAGIC_SUB_KIND != EMAGIC_SUB_KIND.SELF_BUFF && mc.eMAGIC_SUB_KIND != EMAGIC_SUB_KIND.SELF_BUFF_ALL && mc.BUFFDEBUFFIDs != null && mc.BUFFDEBUFFIDs.Count > 0)
                    {
                        UnityEngine.Debug.Log(mg.NAME + ":KindsError");
                        mc.BUFFDEBUFFIDs.Clear();
                    }
                }



            });
        }
        /// <summary>
        /// Gives each magic of the listed character IDs a SEQ from a per-character counter, in list
        /// order. For example, the first two CH_Gajil magics get 600 and 601. CH_Gildarts,
        /// CH_Sting, CH_Rogue and CH_Ichiya share one counter from 1000. Magics of other IDs keep
        /// their SEQ.
        /// </summary>
        public void SetSort()
        {
            int gj = 600;
            int jv = 700;
            int mj = 800;
            int lx = 900;
            int gi = 1000;
            MAGICs.ForEach(mg =>
            {

                switch(mg.eCHARAID)
                {
                    case ECHARAID.CH_Gajil:
                        mg.SEQ = gj;
                        gj++;
                        break;
                    case ECHARAID.CH_Jubia:
                        mg.SEQ = jv;
                        jv++;
                        break;
                    case ECHARAID.CH_Mirajane:
                        mg.SEQ = mj;
                        mj++;
                        break;
                    case ECHARAID.CH_Laxus:
                        mg.SEQ = lx;
                        lx++;
                        break;
                    case ECHARAID.CH_Gildarts:
                    case ECHARAID.CH_Sting:
                    case ECHARAID.CH_Rogue:
                    case ECHARAID.CH_Ichiya:
                        mg.SEQ = gi;
                        gi++;
                        break;
                }
            });
        }

        /// <summary>
        /// Logs the ID followed by EX_VALUE for every BUFF_CLEAR sub kind, with no separator
        /// between the two.
        /// </summary>
        public void CHECK()
        {
            foreach (MAGIC.Magic mg in MAGICs)
            {
                foreach (MAGIC.MagicSubKindData mc in mg.MAGICKINDs)
                {
                    if (mc.eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.BUFF_CLEAR)
                    {
                        UnityEngine.Debug.Log(mg.ID.ToString() + mc.EX_VALUE.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// The file goes to the parent of the working directory as
        /// MAGIC_&lt;filename&gt;_&lt;yyyyMMddHHmmss&gt;.csv. The second argument true opens it in
        /// append mode, so a second call within the same second adds to the same file.
        /// </summary>
        public void textSave(string csv, string filename = "A")
        {
            StreamWriter sw = new StreamWriter("../MAGIC_" + filename + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv", true);
            sw.WriteLine(csv);
            sw.Flush();
            sw.Close();
        }
        /// <summary>
        /// Writes one "ID:eFORCETARGET" line per enemy magic.
        /// </summary>
        public void CheckEnemy()
        {
            string csv = "";
            foreach (Magic mg in MAGICs)
            {
                if (mg.eCHARAID == ECHARAID.CH_Enemy)
                {
                    csv += mg.ID.ToString() + ":" + mg.eFORCETARGET.ToString();
                    csv += System.Environment.NewLine;
                }
            }

            textSave(csv);
        }
        /// <summary>
        /// Quotes a field only when it contains a comma, a double quote or "\n", doubling inner
        /// quotes. For example, a"b,c becomes "a""b,c" and abc stays abc.
        /// </summary>
        private static string EscapeCsvField(string field)
        {
            // カンマ、改行、ダブルクォートが含まれている場合、エスケープ処理
            if (field.Contains(",") || field.Contains("\"") || field.Contains("\n"))
            {
                // ダブルクォートを二重にしてエスケープ
                field = field.Replace("\"", "\"\"");
                // フィールド全体をダブルクォートで囲む
                return $"\"{field}\"";
            }
            // 変換が不要な場合はそのまま返す
            return field;
        }
        /// <summary>
        /// Clears NOT_ENHANCE on every magic and logs the ID of each one that was set.
        /// </summary>
        public void clearNotE()
        {
            foreach (Magic mg in MAGICs)
            {
                if (mg.NOT_ENHANCE)
                {
                    Debug.Log(mg.ID.ToString());
                    mg.NOT_ENHANCE = false;
                }
            }
        }

        /// <summary>
        /// Exports one CSV row per listed magic, sorted by eCHARAID and then SEQ. Columns follow
        /// the header written first. Power, expected damage and a rating are derived from
        /// CalcBasePower, critical rate, buff count and calc kind.
        /// </summary>
        public void DescCsv()
        {
            string csv = "";
            var magSorted = MAGICs.OrderBy(v => v.eCHARAID).ThenBy(v => v.SEQ);
            csv += "Key,名称,キャラクター,タイプ,レアリティ,コスト,範囲,威力,クリ率,バフ・デバフ数,ダメージ期待値,戦力,戦力/1魔,効果,エンチャント,価格,所持上限,グレード上限,特殊アップグレード内容,サブタイプ," +   System.Environment.NewLine;

            foreach (Magic mg in magSorted)
            {
                // An enemy magic is exported only if some enemy's ActionList or ActionListMulti,
                // or some gimmick's NG_ACTION, refers to its ID. Otherwise it is logged and
                // skipped.
                if (mg.eCHARAID == ECHARAID.CH_Enemy)
                {
                    bool dis = false;
                    foreach (ENEMY.Enemy eselm in SingletonMonoBehaviour<GameManager>.Ins.enemyMaster.ENEMYs)
                    {
                        foreach (ENEMY.ActionList al in eselm.ActionList)
                        {
                            if (al.MAGICIDs.Count(ma => ma == mg.ID) > 0)
                            {
                                dis = true;
                                // The break only leaves the action list loop; dis is already true,
                                // so the remaining enemies don't change the outcome.
                                break;
                            }
                        }
                        foreach (ENEMY.ActionList al in eselm.ActionListMulti)
                        {
                            if (al.MAGICIDs.Count(ma => ma == mg.ID) > 0)
                            {
                                dis = true;
                                break;
                            }
                        }
                    }
                    //ギミック
                    foreach (var g in SingletonMonoBehaviour<GameManager>.Ins.gimmickMaster.GIMICKS)
                    {
                        if (g.NG_ACTION == mg.ID)
                        {
                            Debug.Log("！！！ギミック魔法:" + mg.ID.ToString() + ":" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, mg.ID.ToString()));
                            dis = true;
                            break;
                        }
                    }



                    if (!dis)
                    {
                        Debug.Log("敵が誰も使わないエネミー魔法:" + mg.ID.ToString() + ":" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, mg.ID.ToString()));
                        continue;
                    }
                }
                else
                {
                    // A non-enemy magic with LIBRARY_HIDDEN_FLG is logged and left out of the
                    // export.
                    if (mg.LIBRARY_HIDDEN_FLG)
                    {
                        Debug.Log("敵が誰も使わないエネミー魔法:" + mg.ID.ToString() + ":" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, mg.ID.ToString()));
                        continue;
                    }
                }
                csv += mg.ID.ToString() + ",";
                // The name is wrapped in quotes without escaping, so a quote inside the localized
                // name would end up in the row as is.
                csv += "\"" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, mg.ID.ToString()) + "\",";
                switch (mg.eCHARAID)
                {
                    case ECHARAID.CH_Enemy:
                        csv += "エネミー,";
                        break;
                    case ECHARAID.CH_None:
                        csv += "汎用,";
                        break;
                    case ECHARAID.CH_Other:
                        csv += "汎用_魔導士呼出,";
                        break;
                    default:
                        // Named characters get their localized name from the enum name as key;
                        // enemy, none and other IDs use fixed labels.
                        csv += SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(ESTRINGTABLE.INPUT, mg.eCHARAID.ToString()) + ",";
                        break;
                }
                switch (mg.TYPE)
                {
                    case EMAGICTYPE.ATTACK:
                        csv += "攻撃,";
                        break;
                    case EMAGICTYPE.DEFFENSE:
                        csv += "防御,";
                        break;
                    case EMAGICTYPE.SUPPORT:
                    case EMAGICTYPE.SPCIAL:
                        csv += "補助,";
                        break;
                    case EMAGICTYPE.SPATTAK:
                        csv += "特殊,";
                        break;
                    default:
                        csv += "特殊,";
                        break;
                }
                if (mg.eCHARAID == ECHARAID.CH_Enemy)
                {
                    csv += "-,";
                }
                else
                {
                    csv += mg.RARITY.ToString() + ",";
                }
                // The view data and an empty MagicSlotData are built only to feed the power and
                // description lookups below.
                MagicCommandManager.MagicViewData mvd = new MagicCommandManager.MagicViewData();
                MagicSlotData msd = new MagicSlotData();

                // DAMAGE_BY_MP_VALUE magics show a cost of 0 in the cost column, while the rating
                // further down still divides by MPCOST.
                if (mg.EMAGIC_POWER_CALC_KIND == EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE) {
                    mvd.Cost = 0;
                    mvd.CurrentMaxMp = 0;
                }
                else
                {
                    mvd.Cost = mg.MPCOST;
                    mvd.CurrentMaxMp = mg.MPCOST;
                }
                csv += mvd.Cost.ToString() + ",";

                mvd.Magic = mg;
                mvd.magicSlotData = msd;
                mvd.Value = SingletonMonoBehaviour<UtilityManager>.Ins.CalcBasePower(mg);

                if (mg.RANGE)
                {
                    csv += "◯,";
                }
                else
                {
                    csv += ",";
                }


                // The power column is filled only for DMG, HEAL and BLOCK main kinds, and the
                // critical column only for DMG; other kinds leave them empty.
                if (mg.MAIN_MAGICKIND == EMAGICKIND.DMG || mg.MAIN_MAGICKIND == EMAGICKIND.HEAL || mg.MAIN_MAGICKIND == EMAGICKIND.BLOCK)
                {
                    csv += mvd.Value.ToString()+ ",";
                }
                else
                {
                    csv += ",";
                }
                if (mg.MAIN_MAGICKIND == EMAGICKIND.DMG)
                {
                    csv += (mg.CRITICAL_PROB * 100).ToString()+"%,";
                }else
                {
                    csv += ",";
                }
               
                // buffdebuff counts every buff or debuff ID across all sub kinds. res starts the
                // rating, losing 1 for each BLOCK_BREAK sub kind.
                int buffdebuff = 0;

                float res = 0;

                foreach (MagicSubKindData mk in mg.MAGICKINDs)
                {
                    mk.BUFFDEBUFFIDs.ForEach(b => {
                        buffdebuff++;
                    });
                    if (mk.eMAGIC_SUB_KIND == EMAGIC_SUB_KIND.BLOCK_BREAK)
                    {
                        res -= 1;
                    }
                }
                csv += buffdebuff.ToString() + ",";

                // The calc kind adds a fixed bonus to res: 6 for block value, 5 for MP value and
                // the element or card count kinds, 3 for half block value, and 0 otherwise.
                switch (mg.EMAGIC_POWER_CALC_KIND)
                {
                    case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_BLOCK_VALUE:
                        res += 6;
                        break;
                    case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE:
                        res += 5;
                        break;
                    case EMAGIC_POWER_CALC_KIND.DAMAGE_BY_BLOCK_VALUE_HARF:
                        res += 3;
                        break;
                    case EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT:
                    case EMAGIC_POWER_CALC_KIND.POWER_BY_ELEMENT_COUNT_DECK:
                    case EMAGIC_POWER_CALC_KIND.POWER_BY_CARD_COUNT_DECK:
                        res += 5;
                        break;
                    default:
                        break;
                }
                float dmgB = 0;
                float kaiB = 1;
                float mp = mg.MPCOST;
                if (mg.RANGE)
                {
                    kaiB = 1.5f;
                }

                float res2 = 0;

                // Expected damage is base power plus half of it times the critical rate. For
                // example, Value 10 and CRITICAL_PROB 0.2 give res2 1 and dmgB 11.
                res2 = (mvd.Value) * 0.5f * mg.CRITICAL_PROB;
                dmgB = ((mvd.Value) + res2);

                csv += dmgB.ToString() + ",";
                // Continuing the example with RANGE set (kaiB 1.5), two buff IDs and the default
                // calc kind: res = 2*3 + 11*1.5 = 22.5.
                res += buffdebuff * 3 + dmgB * kaiB;

                csv += res.ToString() + ",";
                // With MPCOST 3 the per-MP column is 22.5/3 = 7.5. A zero cost uses res*2 instead,
                // so there is no division by zero.
                if (mp == 0)
                {
                    csv += (res * 2).ToString() + ",";
                }
                else
                {
                    csv += (res / mg.MPCOST).ToString() + ",";
                }
                   
                
                // Line breaks in the description are turned into "/" so each magic stays on one
                // CSV line, and the result goes through EscapeCsvField.
                csv += EscapeCsvField(SingletonMonoBehaviour<UtilityManager>.Ins.GetMagicDiscription(mvd.Magic.ID, mvd.magicSlotData,false).Replace("\n", "/").Replace("\r\n", " / ")).Replace("\r", "/").Replace("\n", "/");
            csv += ",";
                if (!mg.NOT_ENHANCE && mg.eCHARAID != ECHARAID.CH_Enemy)
                {
                    // The enchant column uses fresh Singular objects copied from
                    // BornFierSingulars, so anything SelectSingular changes lands on these copies
                    // and not on the system master entries.
                    List<DIFF.Singular> sings = new List<DIFF.Singular>();

                    foreach (DIFF.Singular s in SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.BornFierSingulars)
                    {
                        DIFF.Singular sin = new DIFF.Singular();
                        sin.eSINGULAR = s.eSINGULAR;
                        sin.Prob = s.Prob;
                        sin.MaxExValue = s.MaxExValue;
                        sin.MinExValue = s.MinExValue;
                        sings.Add(sin);
                    }

                    SingletonMonoBehaviour<UtilityManager>.Ins.SelectSingular(sings, mg, true);
                    // Lists the localized name of each Singular left in the list after
                    // SelectSingular, each followed by "/".
                    foreach (DIFF.Singular s in sings)
                    {
                        csv += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ESINGULAR_.ToString() + s.eSINGULAR.ToString());
                        csv += "/";
                    }
                }


                csv += ",";
                csv += mg.BUYC.ToString();
                csv += ",";
                csv += mg.ACQUISITION_LIMIT_NUM.ToString();
                csv += ",";
                // Each value is written bare, then a comma, so the row keeps its column order even
                // when the sub-type column below stays empty.
                csv += SingletonMonoBehaviour<UtilityManager>.Ins.MaxGrade(mg.ID).ToString();
                csv += ",";
                if (mg.TYPE == MAGIC.EMAGICTYPE.SUPPORT || mg.TYPE == MAGIC.EMAGICTYPE.SPCIAL)
                {
                    // The sub-type column is filled only for SUPPORT or SPCIAL magics that aren't
                    // HEAL and have at least one sub kind; it shows the first sub kind.
                    if (mg.MAIN_MAGICKIND != MAGIC.EMAGICKIND.HEAL && mg.MAGICKINDs.Count > 0)
                    {

                        csv += mg.MAGICKINDs[0].eMAGIC_SUB_KIND.ToString();
                        if (mg.MAGICKINDs[0].eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.BUFF || mg.MAGICKINDs[0].eMAGIC_SUB_KIND == MAGIC.EMAGIC_SUB_KIND.DEBUFF)
                        {

                            // For a BUFF or DEBUFF first sub kind, the buff master entry matching
                            // its first buff ID supplies the value type name. This reads
                            // BUFFDEBUFFIDs[0] without a count check.
                            BU.BuffDebuff bf = SingletonMonoBehaviour<GameManager>.Ins.buffDebuffMaster.BuffDebuffs.Find(b => b.ID == mg.MAGICKINDs[0].BUFFDEBUFFIDs[0].EBUFFDEBUFFID);
                            csv += ":" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_BUFFDEBUFF_TYPE_NAME_.ToString() + bf.vALUTYPE.ToString());
                        }
                    }
                }
                csv += ",";
                // HEAL magics get a marker in the last column, written without a trailing comma.
                if (mg.MAIN_MAGICKIND == MAGIC.EMAGICKIND.HEAL)
                {
                    csv += "回復";
                }
                csv += System.Environment.NewLine;

            }
            textSave(csv);
        }
        /// <summary>
        /// Exports the localized names of the BornFierSingulars entries, one per line under a
        /// header, each followed by a comma.
        /// </summary>
        public void DescEnchantCsv()
        {
            string csv = "";
            csv += "名称," + System.Environment.NewLine;
            // This comma is added before the first name, so only the first name line starts with
            // an empty cell.
            csv += ",";

            List<DIFF.Singular> sings = new List<DIFF.Singular>();

            foreach (DIFF.Singular s in SingletonMonoBehaviour<GameManager>.Ins.systemVariableMaster.SystemPrm.BornFierSingulars)
            {
                DIFF.Singular sin = new DIFF.Singular();
                sin.eSINGULAR = s.eSINGULAR;
                sin.Prob = s.Prob;
                sin.MaxExValue = s.MaxExValue;
                sin.MinExValue = s.MinExValue;
                sings.Add(sin);
            }
            

            foreach (DIFF.Singular s in sings)
            {
                csv += SingletonMonoBehaviour<UtilityManager>.Ins.GetString(ESTRINGTABLE.INPUT, ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_ESINGULAR_.ToString() + s.eSINGULAR.ToString());
                csv += ",";
                csv += System.Environment.NewLine;
            }
            textSave(csv);
        }
        // 効果音差し替え対象ワークリスト
        [SerializeField]
        [Tooltip("魔法効果音差し替えワークリスト")]
        private List<ReplaceSeClip> ReplaceSeClips = new List<ReplaceSeClip>();
        /// <summary>
        /// Chooses which sound field ReplaceSe overwrites. MAIN and CMD target fields on the magic
        /// itself; SUB, EX and EACTION target an element of a list chosen by index.
        /// </summary>
        [System.Serializable]
        public enum SECATEGORY
        {
            MAIN = 0,
            SUB = 1,
            EX = 2,
            CMD = 3,
            EACTION = 4
        }

        /// <summary>
        /// One entry of the sound replacement work list. ID and index locate the target, and ToSE
        /// is the value written. Name and FromSE are not read by ReplaceSe.
        /// </summary>
        [System.Serializable]
        public class ReplaceSeClip
        {
            // 魔法ＩＤ
            public EMAGICID ID;

            // 魔法名
            public string Name;
            // 分類
            public SECATEGORY sECATEGORY;
            // 配列index番号
            public int index;
            // 元音源
            public AudioClip FromSE;
            // 先音源の名前
            public AUDIO.ESE ToSE;
        }
        /// <summary>
        /// Walks ReplaceSeClips in order, so if two entries hit the same field the later one wins.
        /// Each Find needs a magic with the entry's ID, and index must be within the chosen list.
        /// </summary>
        public void ReplaceSe() //SE 差し替え
        {
            ReplaceSeClips.ForEach(rc =>
            {
                switch (rc.sECATEGORY)
                {
                    case SECATEGORY.MAIN:
                        MAGICs.Find(mg => mg.ID == rc.ID).SE_DEFAULT = rc.ToSE;
                        break;
                    case SECATEGORY.SUB:
                        MAGICs.Find(mg => mg.ID == rc.ID).SUBFXs[rc.index].SE_DEFAULT = rc.ToSE;
                        break;
                    case SECATEGORY.EX:
                        MAGICs.Find(mg => mg.ID == rc.ID).FXEXs[rc.index].SE_DEFAULT = rc.ToSE;
                        break;
                    case SECATEGORY.CMD:
                        MAGICs.Find(mg => mg.ID == rc.ID).COMMAND_SE_DEFAULT = rc.ToSE;
                        break;
                    case SECATEGORY.EACTION:
                        MAGICs.Find(mg => mg.ID == rc.ID).ENEMY_ACTION_SEQs[rc.index].SE_DEFAULT = rc.ToSE;
                        break;
                }
            });

        }
        /// <summary>
        /// Sorts ascending by the numeric value of ID; subtracting the two values gives the
        /// comparer's sign.
        /// </summary>
        public void SortList()
        {
            //Key順に変更　リストの順番を変更する
            MAGICs.Sort((a, b) => (int)a.ID - (int)b.ID);
        }
        /// <summary>
        /// Clears ASSISTFLG on every magic.
        /// </summary>
        public void SetAssist()
        {
            MAGICs.ForEach(ms =>
            {
                if(ms.ASSISTFLG)
                {
                    ms.ASSISTFLG = false;
                }
            });
        }

        /// <summary>
        /// Sets ELEMENT for non-COMMON magics of the five listed character IDs; COMMON magics and
        /// other characters keep their element.
        /// </summary>
        public void SetElemntList()
        {
            MAGICs.ForEach(ms =>
            {
                if(ms.RARITY != ERARITY.COMMON)
                {
                    switch (ms.eCHARAID)
                    {
                        case ECHARAID.CH_Natsu:
                            ms.ELEMENT = EELEMENT.DRAGON_FIRE;
                            break;
                        case ECHARAID.CH_Gray:
                            ms.ELEMENT = EELEMENT.ICEMAKE;
                            break;
                        case ECHARAID.CH_Lucy:
                            ms.ELEMENT = EELEMENT.STAR;
                            break;
                        case ECHARAID.CH_Erza:
                            ms.ELEMENT = EELEMENT.THENIGHT;
                            break;
                        case ECHARAID.CH_Wendy:
                            ms.ELEMENT = EELEMENT.DRAGON_ARK;
                            break;
                    }
                }

            });
        }

        /// <summary>
        /// Ranged DMG attack magics of the listed character IDs are forced to target enemies, and
        /// each change is logged by NAME.
        /// </summary>
        public void SetTARGET()
        {
            MAGICs.ForEach(s =>
            {
                if(s.TYPE == EMAGICTYPE.ATTACK && s.MAIN_MAGICKIND == EMAGICKIND.DMG && s.RANGE == true)
                {
                    switch (s.eCHARAID)
                    {
                        case ECHARAID.CH_Natsu:
                        case ECHARAID.CH_Gray:
                        case ECHARAID.CH_Lucy:
                        case ECHARAID.CH_Erza:
                        case ECHARAID.CH_Wendy:
                        case ECHARAID.CH_Other:
                            UnityEngine.Debug.Log(s.NAME);
                            s.eFORCETARGET = EFORCETARGET.FORCEENEMYTARGET;
                            break;
                    }
                }

            });
        }
        /// <summary>
        /// Maps rarity to a value stored in BUYC by WiatSet: COMMON 5, RARE 10, SUPERRARE 20,
        /// ULTRARARE 40, and 0 for any other rarity.
        /// </summary>
        private int GetBUYC(ERARITY eRARITY)
        {
            int res = 0;

            switch(eRARITY)
            {
                case ERARITY.COMMON:
                    res = 5;
                    break;
                case ERARITY.RARE:
                    res = 10;
                    break;
                case ERARITY.SUPERRARE:
                    res = 20;
                    break;
                case ERARITY.ULTRARARE:
                    res = 40;
                    break;
            }
            return res;
        }

        /// <summary>
        /// For magics with a non-empty ACT and one of the five listed character IDs, sets BUYC from
        /// rarity and derives MSGWITEDURATION from the length of the AnimationClip loaded from
        /// Resources at the character's path plus ACT.
        /// </summary>
        public void WiatSet()
        {
            foreach (Magic mg in MAGICs)
            {
                // 0.5 is the fallback used when the clip is not found.
                float WAIT = 0.5f;
                if (mg.ACT != "")
                {
                    if (mg.eCHARAID == ECHARAID.CH_Gajil || mg.eCHARAID == ECHARAID.CH_Jubia || mg.eCHARAID == ECHARAID.CH_Laxus || mg.eCHARAID == ECHARAID.CH_Mirajane || mg.eCHARAID == ECHARAID.CH_Gildarts)
                    {
                        string BASEPATH = "BattleAnime/";
                        switch (mg.eCHARAID)
                        {
                            case ECHARAID.CH_Gajil:
                                BASEPATH += "Gajil/";
                                mg.BUYC = GetBUYC(mg.RARITY);
                                break;
                            case ECHARAID.CH_Jubia:
                                BASEPATH += "Jubia/";
                                mg.BUYC = GetBUYC(mg.RARITY);
                                break;
                            case ECHARAID.CH_Mirajane:
                                BASEPATH += "Mirajane/01_Satan/";
                                mg.BUYC = GetBUYC(mg.RARITY);
                                break;
                            case ECHARAID.CH_Laxus:
                                BASEPATH += "Laxus/";
                                mg.BUYC = GetBUYC(mg.RARITY);
                                break;
                            case ECHARAID.CH_Gildarts:
                                BASEPATH += "Gildarts/";
                                mg.BUYC = GetBUYC(mg.RARITY);
                                break;
                            default:
                                continue;
                        }
                        UnityEngine.Debug.Log(mg.NAME + BASEPATH + mg.ACT);
                        if (Resources.Load<AnimationClip>(BASEPATH + mg.ACT) != null)
                        {
                            // The clip length is rounded to two decimals and then shortened by
                            // 0.1. For example, a length of 1.234 gives 1.23 and then 1.13.
                            WAIT = (float)Math.Round(Resources.Load<AnimationClip>(BASEPATH + mg.ACT).length, 2);
                            WAIT -= 0.1f;
                            UnityEngine.Debug.Log(mg.NAME + WAIT.ToString());
                        }
                        else
                        {
                            UnityEngine.Debug.Log(mg.NAME + "is not found!");
                        }
                        // Both waits are written for every matching magic, found clip or not;
                        // ENEMYEFFECTWAIT is always reset to 1.
                        mg.MSGWITEDURATION = WAIT;
                        mg.ENEMYEFFECTWAIT = 1f;
                    }
                }
            }
        }
    }


}
