/*
 * Holds tutorial entries as a Unity asset, derives each entry's sort key from its clear id, and
 * exports one CSV row per entry, holding its ID, a name key and two looked-up strings, to a
 * timestamped file.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;


namespace TUT
{
    [CreateAssetMenu(fileName = "Tutorial", menuName = "Masters/Tutorial")]
	public class TutorialMaster : ScriptableObject
	{
        public List<Tutorial> Tutorials = new List<Tutorial>();



        public void SortKeyUpdate()
        {
            foreach (var v in Tutorials)
            {
                // Keys are spaced by ten, so a CLEARCUTID of 3 gives 30.
                v.SortKey = (int)v.CLEARCUTID * 10;
            }
        }



        public void textSave(string csv, string filename = "A")
        {

            // The seconds timestamp gives each call its own file, so append mode only matters when
            // two saves land in the same second.
            StreamWriter sw = new StreamWriter("../HELP_" + filename +"_"+ DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv", true);
            sw.WriteLine(csv);
            sw.Flush();
            sw.Close();
        }

        public void DescCsv()
        {
            var sb = "";

            // Rows are ordered by ID without reordering the stored list.
            var TMP = Tutorials.OrderBy(v => v.ID).ToList();

            sb += "ID,Key,Japanese(ja),DESC," + Environment.NewLine;

            foreach (var p in TMP)
            {
                sb += p.ID.ToString() + ",";
                sb += p.ID.ToString() + "_NAME,";
                sb += (SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, p.ID.ToString())) + ",";
                // Newlines become a literal backslash-n so each entry stays on one CSV row.
                sb += (SingletonMonoBehaviour<UtilityManager>.Ins.GetString_D(COMDATA.ESTRINGTABLE.INPUT, p.ID.ToString()).Replace("\n", @"\n")) + ",";
                sb += Environment.NewLine;
            }

            textSave(sb);
        }



    }
}
