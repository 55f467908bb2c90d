/*
 * Keeps dungeon rank tables, rank rewards and point tables as a ScriptableObject asset. DescCsv
 * sorts the rewards by rank and resolves each one's name and description through the game's
 * masters and localization manager. It then passes the CSV text to textSave for writing.
 * RankCostCheck separately sums per-rank dungeon costs up to a given rank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;

namespace DUNRANK
{

	[CreateAssetMenu(fileName = "DungeonRankTable", menuName = "Masters/DungeonRankTable")]
	public class DungeonRankTableMaster : ScriptableObject {

        public List<DungeonRankTable> RankTables = new List<DungeonRankTable>();

        public List<RewadTable> RewadTable = new List<RewadTable>();

        public List<DPointTable> dPointTables = new List<DPointTable>();

        /// <summary>
        /// Writes to ../DR_&lt;filename&gt;_&lt;yyyyMMddHHmmss&gt;.csv relative to the working
        /// directory in append mode, so a second call within the same second adds to the same file;
        /// WriteLine adds a trailing newline.
        /// </summary>
        public void textSave(string csv,string filename="A"){
             StreamWriter sw = new StreamWriter("../DR_"+filename+"_"+System.DateTime.Now.ToString("yyyyMMddHHmmss")+".csv", true);
             sw.WriteLine(csv);
             sw.Flush();
             sw.Close(); 
        }
       
        public void DescCsv(){

           var text = "";

           var order = RewadTable.OrderBy(v => v.RANK);

           // Row fields map in order to these columns: rank, the reward name as Category, an
           // always-empty detail as DESC and the formatted description as EFFECT, followed by one
           // extra trailing comma.
           text = text + "RANK,Category,DESC,EFFECT" + Environment.NewLine;

           foreach (var l in order){
               text = text + l.RANK.ToString() + ",";

               StringConv sc = new StringConv();
               string name = "";
               string detail = "";
               string desc = "";
               // A reward type without a case here leaves name, detail and desc empty, so its row
               // carries only the rank.
               switch(l.rANK_REWARD_TYPEl){
                   case RANK_REWARD_TYPE.AMULET:
                   // The amulet ID must exist in the amulet master, because Find returns null
                   // otherwise and reading obj.ID throws.
                   var obj = SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets.Find(am => am.ID == l.eAMULETID);
                   detail = "";
                   sc.format = name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_TITLE_.ToString() + l.rANK_REWARD_TYPEl.ToString());
                   // The key is the enum name followed by the reward type name, e.g.
                   // SYSTEM_RANK_TYPE_ plus AMULET gives SYSTEM_RANK_TYPE_AMULET; VALUE is the
                   // localized name of the found entry.
                   sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_.ToString() + l.rANK_REWARD_TYPEl.ToString());
                   sc.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, obj.ID.ToString());
                   desc = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sc);

                   // Only the first AMULETVALUES entry is checked, so the amulet needs at least
                   // one; when it changes magic, that magic's localized name is appended in
                   // parentheses.
                   if(obj.AMULETVALUES[0].MagicChange.ChangeMagic != MAGIC.EMAGICID.NONE){
                    desc = desc + "(" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT,obj.AMULETVALUES[0].MagicChange.ChangeMagic.ToString()) + ")";
                   }

                   break;
                   case RANK_REWARD_TYPE.MAGIC:
                   var Mobj = SingletonMonoBehaviour<GameManager>.Ins.magicMaster.MAGICs.Find(am => am.ID == l.eMAGICID);
                   sc.format = name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_TITLE_.ToString() + l.rANK_REWARD_TYPEl.ToString());
                   detail = "";
                   sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_.ToString() + l.rANK_REWARD_TYPEl.ToString());
                   sc.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, Mobj.ID.ToString());
                   desc = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sc);
                   break;
                   case RANK_REWARD_TYPE.GUILD:
                   var Gobj = SingletonMonoBehaviour<GameManager>.Ins.guildMaster.Guilds.Find(am => am.ID == l.eGUILDID);
                   sc.format = name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_TITLE_.ToString() + l.rANK_REWARD_TYPEl.ToString());
                   detail = "";
                   sc.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_.ToString() + l.rANK_REWARD_TYPEl.ToString());
                   sc.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, Gobj.ID.ToString());
                   desc = SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(sc);
                   break;
                   case RANK_REWARD_TYPE.SLOT:
                   // Slot rewards use fixed text keys and look nothing up in the masters.
                   name = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_SLOT_ADD);
                   detail = "";
                   desc = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_AMULET_SLOT_ADD_DESC);
                   break;
               }

               text = text + name + ",";
               text = text + detail + ",";
               text = text + desc + ",";
               text = text + Environment.NewLine;
           }
 
           // Uses the default filename, giving a file named DR_A_<timestamp>.csv.
           textSave(text);
        }

        /// <summary>
        /// Sums the DCost of ranks 1 through rank, and a rank missing from RankTables reuses the
        /// last cost found; e.g. rank 1 = 10, rank 2 absent, rank 3 = 20 and rank = 3 give 10 + 10
        /// + 20 = 40.
        /// </summary>
        public int RankCostCheck(int rank)
        {
          int cost = 0;
          DungeonRankTable value = null;

          int d = -1;

            for (int r = 1; r <= rank; r++)
            {
                value = RankTables.Find(rt =>rt.RANK == r);
                if (value != null)
                {
                    d = value.DCost;
                }

                cost += d;
            }

            // d stays -1 only when no rank in 1..rank was found, including when rank is below 1
            // and the loop never runs; 9999 is then returned as the cost.
            if (d == -1)
            {
                Debug.Log("DungeonRankTableMasterのdungeonRankTableのRank１コストを設定して下さい ");
                cost = 9999;
            }

          return cost;
        }


    }
}
