/*
 * Exports the achievement list held in this Unity asset as a CSV text file, with a header row and
 * then one row per achievement. DescCsv builds the whole text in a single string. It reads
 * localized names through UtilityManager and cut-scene names through GameManager's cut-scene
 * masters, then hands the text to textSave to write it out. Both singletons must exist before
 * DescCsv runs, because every row queries them. Only the first RankValue entry of each achievement
 * feeds the clear-condition, reward and key columns.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace ACH {

	[CreateAssetMenu(fileName = "Achieve", menuName = "Masters/Achieve")]
	public class AchieveMaster : ScriptableObject {
		/// <summary>
		/// Achievement entries that DescCsv walks in list order, one CSV row each.
		/// </summary>
		public List<Achieve> Achieves = new List<Achieve>();

		/// <summary>
		/// Creates the file in the parent of the working directory, named from the prefix plus a
		/// fourteen-digit timestamp down to the second (prefix "A" gives ACHIVE_A_ and then the
		/// digits). The second StreamWriter argument opens it in append mode, so two exports in the
		/// same second land in one file.
		/// </summary>
		public void textSave(string csv, string filename = "A" ) {
			System.IO.StreamWriter file = new System.IO.StreamWriter("../ACHIVE_" + filename + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv", true);

			file.WriteLine(csv);
			file.Flush();
			file.Close();
		}

		/// <summary>
		/// Each row holds seven columns in header order: ID, the ID with "_NAME" appended as a key,
		/// localized name, view condition, clear condition, reward and platform achievement key.
		/// </summary>
		public void DescCsv() {

			string wok = "";
			List<Achieve>	AchieveS = Achieves;

			wok = wok + "ID,Key,Japanese(ja),表示条件,クリア条件,報酬,STEAM_KEY" + System.Environment.NewLine;

			foreach( Achieve achi in AchieveS ) {
				wok = wok + achi.ID.ToString() + ",";
				wok = wok + achi.ID.ToString() + "_NAME,";
				wok = wok + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, achi.ID.ToString()) + ",";
				// The view-condition cut scene is searched in the main master first, then the 1.1
				// master, then the tutorial master. The first master holding the ID supplies its
				// NAME followed by "(ID)". An ID found in none of them yields only "(ID)".
				if( SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster.CutScene.CSs.Where(c => c.ID == achi.eCUTID_VIEW_CONDITION).Count() > 0 ) {
					wok += SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster.CutScene.CSs.Find(c => c.ID == achi.eCUTID_VIEW_CONDITION).NAME;
					wok = wok + "(" + achi.eCUTID_VIEW_CONDITION.ToString() + "),";
				} else if( SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_ver_1_1.CSs.Where(c => c.ID == achi.eCUTID_VIEW_CONDITION).Count() > 0 ) {
					wok += SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_ver_1_1.CutScene.CSs.Find(c => c.ID == achi.eCUTID_VIEW_CONDITION).NAME;
					wok = wok + "(" + achi.eCUTID_VIEW_CONDITION.ToString() + "),";
				} else if( SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_Tutorial.CSs.Where(c => c.ID == achi.eCUTID_VIEW_CONDITION).Count() > 0 ) {
					wok += SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_Tutorial.CutScene.CSs.Find(c => c.ID == achi.eCUTID_VIEW_CONDITION).NAME;
					wok = wok + "(" + achi.eCUTID_VIEW_CONDITION.ToString() + "),";
				} else {
					wok = wok + "(" + achi.eCUTID_VIEW_CONDITION.ToString() + "),";
				}

				// An achievement with an empty RankValue list gets ",,," instead, which fills the
				// last three columns and keeps the row seven columns wide.
				if( achi.RankValue.Count > 0 ) {
					switch( achi.eCONDITION ) {
					case ECONDITION.ENEMY_DEFEAT:
					case ECONDITION.MAGIC_RECORD:
					case ECONDITION.AMULET_RECORD:
					case ECONDITION.ITEM_RECORD:
					case ECONDITION.ENEMY_RECORD:
					case ECONDITION.MAGIC_CHAIN_RECODE:
					case ECONDITION.ABILITY_RECODE:
					case ECONDITION.MAGIC_RECORDS_STAR:
						// For counting-type conditions, the clear column is the first rank's
						// numeric target.
						wok = wok + achi.RankValue[0].Value.ToString() + ",";
						break;
					default:
						// AC_SEVENTH writes fixed text followed by all of its cut-scene IDs joined
						// by "/". For example, IDs X and Y become "(X/Y)".
						if ( achi.ID == EACHIEVE.AC_SEVENTH ) {
							wok += "ナツ、ウェンディ、ガジル、ラクサス、スティング、ローグ、コブラのイベントを見る";
							string cutids = "";
							achi.RankValue[0].ECUTIDs.ForEach( ec => {
								if( cutids != "" ) {
									cutids += "/";
								}
								cutids += ec.ToString();
							} );
							wok = wok + "(" + cutids + "),";
						} else if( achi.RankValue[0].ECUTID != CUT.ECUTID.NONE ) {
							if( SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster.CutScene.CSs.Where(c => c.ID == achi.RankValue[0].ECUTID).Count() > 0 ) {
								wok += SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster.CutScene.CSs.Find(c => c.ID == achi.RankValue[0].ECUTID).NAME;
								wok = wok + "(" + achi.RankValue[0].ECUTID.ToString() + "),";
							} else if( SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_ver_1_1.CSs.Where(c => c.ID == achi.RankValue[0].ECUTID).Count() > 0 ) {
								wok += SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_ver_1_1.CutScene.CSs.Find(c => c.ID == achi.RankValue[0].ECUTID).NAME;
								wok = wok + "(" + achi.RankValue[0].ECUTID.ToString() + "),";
							}else if( SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_Tutorial.CSs.Where(c => c.ID == achi.RankValue[0].ECUTID).Count() > 0 ) {
								wok += SingletonMonoBehaviour<GameManager>.Ins.cutSceneMaster_Tutorial.CutScene.CSs.Find(c => c.ID == achi.RankValue[0].ECUTID).NAME;
								wok = wok + "(" + achi.RankValue[0].ECUTID.ToString() + "),";
							} else {
								wok = wok + "(" + achi.RankValue[0].ECUTID.ToString() + "),";
							}
						} else {
							wok += ",";
						}
						break;
					}
					// The reward column is chosen in this order: a magic reward if one is set,
					// then a fixed character for each of the three listed quest achievements, then
					// fixed text for AC_SEVENTH, and otherwise the first rank's amulet reward by
					// its localized name.
					StringConv stringConv = new StringConv();
					if( achi.RankValue[0].REWARD_MAGIC_ID  != MAGIC.EMAGICID.NONE ) {
						stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ACHIVE_REWARD_TITLE.ToString());
						stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LIST_LOCALIZATION_KEY.SYSTEM_RANK_TYPE_MAGIC.ToString());
						stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, achi.RankValue[0].REWARD_MAGIC_ID.ToString());
						wok = wok + SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv,false);
					} else if( achi.ID == EACHIEVE.AC_QUEST_SUCSESS_DENSOLO || achi.ID == EACHIEVE.AC_QUEST_SUCSESS_DENGATE || achi.ID == EACHIEVE.AC_QUEST_SUCSESS_DENMULTI ) {
						stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ACHIVE_REWARD_TITLE.ToString());
						stringConv.format = SingletonMonoBehaviour<UtilityManager>.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_REWARD_CHARA.ToString());
						switch( achi.ID ) {
						case EACHIEVE.AC_QUEST_SUCSESS_DENSOLO:
							stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, CHAR.ECHARAID.CH_Mirajane.ToString());
							break;
						case EACHIEVE.AC_QUEST_SUCSESS_DENGATE:
							stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, CHAR.ECHARAID.CH_Laxus.ToString());
							break;
						case EACHIEVE.AC_QUEST_SUCSESS_DENMULTI:
							stringConv.VALUE = SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, CHAR.ECHARAID.CH_Gildarts.ToString());
							break;
						default:
							break;
						}
						wok = wok + SingletonMonoBehaviour<UtilityManager>.Ins.StringFormattingConv(stringConv,false); ;
					} else if ( achi.ID == EACHIEVE.AC_SEVENTH ) {
						wok += "迷宮攻略でマジックカード「七炎竜の力」が出現するようになる";
					} else {
						wok = wok + "アミュレット「" + SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, achi.RankValue[0].REWARD_AMURET_ID.ToString()) + "」を獲得";
					}
					// Ends the reward column, then writes the platform achievement key followed by
					// a trailing comma.
					wok = wok + "," + achi.RankValue[0].STEAM_ACHIVE_KEY + ",";
				} else {
					wok += ",,,";
				}

				// The platform line separator ends each row, matching the header.
				wok += System.Environment.NewLine;
			}

			// Writes the finished text in one call with the "A" prefix.
			textSave( wok , "A");
		}
	}
}
