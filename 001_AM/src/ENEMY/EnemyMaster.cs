/*
 * A ScriptableObject asset holding the list of Enemy records and running editor-side upkeep over
 * them. OnValidate renames each enemy from the localized string table and rebuilds each action
 * entry's NAME label and TOTALMAG estimate. It then averages those values into AL_TOTAL and
 * MAL_TOTAL, looking up magic and gimmick data in the two referenced masters. CheckAL reports
 * uneven action counts, SetEnemy rewrites action patterns and flags in place, and the two DescCsv
 * methods export status and action tables as CSV through textSave. UtilityManager.Ins must be
 * available whenever names are resolved.
 */
using System.Text.Json.Serialization;
using System.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;


namespace ENEMY
{
    [CreateAssetMenu(fileName = "Enemy", menuName = "Masters/Enemy")]
    public class EnemyMaster : ScriptableObject
    {
        [SerializeField]
        public List<Enemy> ENEMYs = new List<Enemy>();

        /// <summary>
        /// Both masters are used only by OnValidate, which finds each action's magic and the magic
        /// behind a gimmick's NG_ACTION; they must be assigned before validation runs.
        /// </summary>
        [SerializeField]
        private MAGIC.MagicMaster _magicmaster;

        [SerializeField]
        private GIMMICK.GimmickMaster _gimmickMaster;

        public void CheckAL()
        {
            // Only ActionList is checked, not ActionListMulti, and the check only logs the enemy
            // ID and entry NAME without changing data.
            ENEMYs.ForEach(e =>
            {
                e.ActionList.ForEach(al =>
                {

                    //行動数に対する魔法数が不正
                    if (al.MAGICIDs.Count % al.ACTION_COUNT > 0)
                    {
                        UnityEngine.Debug.Log(e.ID.ToString() + al.NAME + ":アクション数不正");
                    }
                });
            });
        }

        public void DescCsvStatus()
        {
            // Each row holds the localized name, HP, ATK and DEF, then four columns for the
            // CONVERT_ID target, then the image's ToString text. For hidden entries an asterisk
            // follows that trailing comma, so the mark lands in the next column.
            string result = "";
            List<Enemy> Enemys = ENEMYs;

            result += "名称,体力,基礎攻撃力,基礎防御力,CV名称,CV体力,CV基礎攻撃力,CV基礎防御力,," + System.Environment.NewLine;
            foreach (Enemy enemy in Enemys)
            {
                result += UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, enemy.ID.ToString()) + ",";
                result += enemy.HP.ToString() + ",";
                result += enemy.ATK.ToString() + ",";
                result += enemy.DEF.ToString() + ",";

                // EENEMYID.NULL means no conversion and writes four empty fields, so the column
                // count matches rows that have a target.
                if (enemy.CONVERT_ID != EENEMYID.NULL)
                {
                    // The name column reads "error" when no entry has this CONVERT_ID. The stats
                    // columns come from the first entry found with that ID, and stay empty when none exists.
                    if (ENEMYs.FindIndex(e => e.ID == enemy.CONVERT_ID) == -1)
                    {
                        result += "error,";
                    }
                    else
                    {
                        result += UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, enemy.CONVERT_ID.ToString()) + ",";
                    }
                    result += ENEMYs.Find(e => e.ID == enemy.CONVERT_ID)?.HP.ToString() + ",";
                    result += ENEMYs.Find(e => e.ID == enemy.CONVERT_ID)?.ATK.ToString() + ",";
                    result += ENEMYs.Find(e => e.ID == enemy.CONVERT_ID)?.DEF.ToString() + ",";

                }
                else
                {
                    result += ",,,,";
                }


                result += enemy.IMGENEMY.ToString() + ",";
                if (enemy.LIBRARY_HIDDEN_FLG)
                {
                    result += "*";
                }


                result += System.Environment.NewLine;
            }

            textSave(result, "A");

        }

        public void DescCsvActionList()
        {
            string result = "";
            // Sorting by ID keeps the rows in enemy ID order whatever the list order is.
            IOrderedEnumerable<Enemy>? ordered = ENEMYs.OrderBy(v => v.ID).ThenBy(v => v.ID);

            result += "名称,区分,1回のみ,条件,行動回数,アクション," + System.Environment.NewLine;

            foreach (Enemy enemy in ordered)
            {
                foreach (ActionList al in enemy.ActionList)
                {
                    result += UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, enemy.ID.ToString()) + ",";
                    // GIMMICK_SHORT_FLG picks the label for these rows and, further down, also
                    // decides whether ActionListMulti rows are written at all.
                    if (!enemy.GIMMICK_SHORT_FLG)
                    {
                        result += "共通,";
                    }
                    else
                    {
                        result += "ソロ,";
                    }

                    if (al.UniqActionFlg)
                    {
                        result += "◯,";
                    }
                    else
                    {
                        result += ",";
                    }

                    // CONDITIONS is a fraction printed as a percent; e.g. 0.5 gives HP50 before
                    // the threshold text. Every pattern not named here falls to the always-random
                    // text.
                    switch (al.ePATTERN)
                    {
                        case EPATTERN.HP:
                            result += "HP" + (al.CONDITIONS * 100).ToString() + "%以下でランダム発動,";
                            break;

                        case EPATTERN.HP_SURE_TO_ACT:
                            result += "HP" + (al.CONDITIONS * 100).ToString() + "%以下で必ず発動,";
                            break;

                        case EPATTERN.START:
                            result += "バトル開始時必ず発動,";
                            break;

                        case EPATTERN.ONLYONE:
                            result += "味方の魔物が倒れて自分自身だけになると発動,";
                            break;
                        default:
                            result += "常時ランダムで発動,";
                            break;
                    }
                    result += al.ACTION_COUNT.ToString() + ",";

                    string wkmag = "";
                    // Magic names are joined with a slash, e.g. A and B give A/B; the wkmag check
                    // keeps a slash from leading the list.
                    foreach (MAGIC.EMAGICID mag in al.MAGICIDs)
                    {
                        if (wkmag != "")
                        {
                            wkmag += "/";
                        }
                        wkmag += UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, mag.ToString());
                    }
                    result += wkmag + ",";

                    result += System.Environment.NewLine;
                }

                // Team rows use the same columns as the loop above, with a fixed team label in the
                // second column.
                if (enemy.GIMMICK_SHORT_FLG)
                {
                    foreach (ActionList al in enemy.ActionListMulti)
                    {
                        result += UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, enemy.ID.ToString()) + ",";
                        result += "チーム,";

                        if (al.UniqActionFlg)
                        {
                            result += "◯,";
                        }
                        else
                        {
                            result += ",";
                        }

                        switch (al.ePATTERN)
                        {
                            case EPATTERN.HP:
                                result += "HP" + (al.CONDITIONS * 100).ToString() + "%以下でランダム発動,";
                                break;

                            case EPATTERN.HP_SURE_TO_ACT:
                                result += "HP" + (al.CONDITIONS * 100).ToString() + "%以下で必ず発動,";
                                break;

                            case EPATTERN.START:
                                result += "バトル開始時必ず発動,";
                                break;

                            case EPATTERN.ONLYONE:
                                result += "味方の魔物が倒れて自分自身だけになると発動,";
                                break;

                            default:
                                result += "常時ランダムで発動,";
                                break;
                        }
                        result += al.ACTION_COUNT.ToString() + ",";

                        string wkmag = "";
                        foreach (MAGIC.EMAGICID mag in al.MAGICIDs)
                        {
                            if (wkmag != "")
                            {
                                wkmag += "/";
                            }
                            wkmag += UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, mag.ToString());
                        }
                        result += wkmag + ",";

                        result += System.Environment.NewLine;
                    }
                }
            }
            // Both exports pass "A", so only the timestamp in textSave tells their files apart.
            textSave(result, "A");
        }
        public void textSave(string csv, string filename = "A")
        {

            // The path is relative to the process working directory. The stamp has second
            // precision and the writer appends, so two exports in the same second go into one
            // file. WriteLine adds one more line break after csv, whose last row already ends with
            // one.
            StreamWriter sw = new StreamWriter(@"../" + "MAGIC_" + filename + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv", true);

            sw.WriteLine(csv);
            sw.Flush();
            sw.Close();
        }


        public void OnValidate()
        {
            // Unity calls OnValidate in the editor when the asset loads or a field changes in the
            // inspector, so NAME and the derived values below are rebuilt on each edit.
            ENEMYs.ForEach(e =>
            {
                //名前等々
                e.NAME = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, e.ID.ToString());

                string msg = "";
                e.ActionList.ForEach(al =>
                {
                    msg = "";
                    // Only START, HP_SURE_TO_ACT and ONLYONE get a prefix; HP and any other
                    // pattern start directly with ACT*n.
                    switch (al.ePATTERN)
                    {
                        case EPATTERN.START:
                            msg = "【開始】";
                            break;
                        case EPATTERN.HP_SURE_TO_ACT:
                            msg = "【HP " + (al.CONDITIONS * 100).ToString() + "%以下】";
                            break;
                        case EPATTERN.ONLYONE:
                            msg = "【1匹】";
                            break;
                    }
                    msg += "ACT*" + al.ACTION_COUNT.ToString();

                    int mag = 0;
                    bool gflg = false;
                    // msg already holds ACT*n, so every magic name is preceded by a slash; e.g.
                    // START with ACTION_COUNT 2 and magics A and B gives 【開始】ACT*2/A/B.
                    al.MAGICIDs.ForEach(m =>
                    {
                        if (msg != "")
                        {
                            msg += "/";
                        }
                        msg += UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, m.ToString());

                        // An attack magic adds the enemy's ATK plus the sum of its MAGLISTs; e.g.
                        // ATK 10 with MAGLISTs 5 and 15 adds 30.
                        MAGIC.Magic? magic = _magicmaster.MAGICs.Find(md => md.ID == m);

                        if (magic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.ATTACK)
                        {
                            mag += e.ATK;
                            mag += magic.MAGLISTs.Sum();
                        }

                        // A gimmick magic also counts the gimmick's NG_ACTION magic when that
                        // magic is an attack. It adds ATK and that magic's MAGLISTs again and sets
                        // gflg, which turns off the averaging below.
                        if (magic.eGIMICKID != GIMMICK.EGIMICKID.NONE)
                        {
                            GIMMICK.Gimmick? gimmick = _gimmickMaster.GIMICKS.Find(gm => gm.ID == magic.eGIMICKID);
                            if (gimmick != null)
                            {
                                MAGIC.Magic? magicW = _magicmaster.MAGICs.Find(md => md.ID == gimmick.NG_ACTION);
                                if (magicW != null)
                                {
                                    if (magicW.MAIN_MAGICKIND == MAGIC.EMAGICKIND.ATTACK)
                                    {
                                        gflg = true;
                                        mag += e.ATK;
                                        mag += magicW.MAGLISTs.Sum();
                                    }
                                }
                            }
                        }

                    });
                    // With no gimmick attack counted and ACTION_COUNT 1, the total becomes an
                    // integer average per magic: 3 magics totalling 100 give 33. With ACTION_COUNT
                    // above 1 the plain sum stays. An empty MAGICIDs with ACTION_COUNT 1 keeps
                    // the total of 0.
                    if (!gflg)
                    {
                        if (al.ACTION_COUNT == 1 && al.MAGICIDs.Count > 0)
                        {
                            mag = mag / al.MAGICIDs.Count;
                        }
                    }
                    al.TOTALMAG = mag;
                    al.NAME = msg;

                });

                if (e.ActionList != null && e.ActionList.Count > 0)
                {
                    if (e.ActionList.Count(m => m.TOTALMAG != 0) != 0)
                    {
                        // AL_TOTAL is the integer mean over entries with a nonzero TOTALMAG:
                        // totals 40, 0 and 20 give 60 / 2 = 30. When every total is 0, AL_TOTAL
                        // keeps its previous value.
                        e.AL_TOTAL = e.ActionList.Sum(a => a.TOTALMAG) / e.ActionList.Count(m => m.TOTALMAG != 0);
                    }
                }
            });
            // Applies the same label and total rules to ActionListMulti and stores the mean in
            // MAL_TOTAL.
            ENEMYs.ForEach(e =>
            {
                string msg = "";
                e.ActionListMulti.ForEach(al =>
                {
                    msg = "";
                    switch (al.ePATTERN)
                    {
                        case EPATTERN.START:
                            msg = "【開始】";
                            break;
                        case EPATTERN.HP_SURE_TO_ACT:
                            msg = "【HP " + (al.CONDITIONS * 100).ToString() + "%以下】";
                            break;
                        case EPATTERN.ONLYONE:
                            msg = "【1匹】";
                            break;
                    }
                    msg += "ACT*" + al.ACTION_COUNT.ToString();


                    int mag = 0;
                    bool gflg = false;
                    al.MAGICIDs.ForEach(m =>
                    {
                        if (msg != "")
                        {
                            msg += "/";
                        }
                        msg += UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, m.ToString());

                        MAGIC.Magic? magic = _magicmaster.MAGICs.Find(md => md.ID == m);

                        if (magic.MAIN_MAGICKIND == MAGIC.EMAGICKIND.ATTACK)
                        {
                            mag += e.ATK;
                            mag += magic.MAGLISTs.Sum();

                        }

                        if (magic.eGIMICKID != GIMMICK.EGIMICKID.NONE)
                        {
                            GIMMICK.Gimmick? gimmick = _gimmickMaster.GIMICKS.Find(gm => gm.ID == magic.eGIMICKID);
                            if (gimmick != null)
                            {
                                MAGIC.Magic? magicW = _magicmaster.MAGICs.Find(md => md.ID == gimmick.NG_ACTION);
                                if (magicW != null)
                                {
                                    if (magicW.MAIN_MAGICKIND == MAGIC.EMAGICKIND.ATTACK)
                                    {
                                        gflg = true;
                                        mag += e.ATK;
                                        mag += magicW.MAGLISTs.Sum();

                                    }
                                }
                            }
                        }

                    });

                    // As for ActionList, a single-action entry with no counted gimmick attack is
                    // divided by its magic count.
                    if (!gflg)
                    {
                        if (al.ACTION_COUNT == 1 && al.MAGICIDs.Count > 0)
                        {
                            mag = mag / al.MAGICIDs.Count;
                        }
                    }
                    al.TOTALMAG = mag;
                    al.NAME = msg;
                });
                if (e.ActionListMulti != null && e.ActionListMulti.Count > 0)
                {
                    if (e.ActionListMulti.Count(m => m.TOTALMAG != 0) != 0)
                    {
                        e.MAL_TOTAL = e.ActionListMulti.Sum(a => a.TOTALMAG) / e.ActionListMulti.Count(m => m.TOTALMAG != 0);
                    }
                }
            });
        }
        public void SetEnemy()
        {
            // Rewrites both action lists in place: every HP pattern becomes HP_SURE_TO_ACT, and
            // every UniqActionFlg entry gets NOTINTERCEPT. The old pattern is not kept, and a
            // second call changes nothing further.
            foreach (Enemy enemy in ENEMYs)
            {
                enemy.ActionList.ForEach(al =>
                {
                    if (al.ePATTERN == EPATTERN.HP)
                    {
                        // After this change, OnValidate gives these entries the HP percent prefix,
                        // which it skips for the HP pattern.
                        al.ePATTERN = EPATTERN.HP_SURE_TO_ACT;
                    }

                    if (al.UniqActionFlg)
                    {
                        al.NOTINTERCEPT = true;
                    }
                });

                enemy.ActionListMulti.ForEach(al =>
                {
                    if (al.ePATTERN == EPATTERN.HP)
                    {
                        al.ePATTERN = EPATTERN.HP_SURE_TO_ACT;
                    }

                    if (al.UniqActionFlg)
                    {
                        al.NOTINTERCEPT = true;
                    }
                });
            }
        }
    }
}
