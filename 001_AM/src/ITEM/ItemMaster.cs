/*
 * Builds item data assets in the Unity editor and exports them as CSV. OnValidate refreshes each
 * item's NAME from the string table using its ID. DescCsv sorts the items by ID and builds one row
 * per item from the string table and UtilityManager's generated description. It then passes the
 * whole text to textSave, which appends it to a timestamped file in the parent of the working
 * directory.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;


namespace ITEM
{
    [CreateAssetMenu(fileName = "Item", menuName = "Masters/item")]
    public class ItemMaster : ScriptableObject
    {
        /// <summary>
        /// テキスト保存
        /// </summary>
        /// <param name="csv"></param>
        /// <param name="filename"></param>
        public void textSave(string csv, string filename = "A")
        {
            // Opened in append mode, so a second save within the same second adds to the same file
            // rather than replacing it.
            System.IO.StreamWriter sw = new System.IO.StreamWriter(@"../ITEM_" + filename + "_" + System.DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv", true);
            //テキストを書き込む
            sw.WriteLine((csv));
            //テキストファイルを閉じる
            sw.Flush();
            sw.Close();
        }
        public List<Item> Items = new List<Item>();
        public void OnValidate()
        {

            Items.ForEach(m =>
            {
                // The lookup key is the ID as text, so ID 12 reads key "12".
                m.NAME = UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, m.ID.ToString());
            });
        }

        /// <summary>
        /// A field with a comma, quote or newline is quoted and its quotes doubled, e.g. a"b
        /// becomes "a""b".
        /// </summary>
        static string EscapeCsvField(string field)
        {
            // カンマ、ダブルクォート、改行が含まれるかをチェック
            if (field.Contains(",") || field.Contains("\"") || field.Contains("\n"))
            {
                // ダブルクォートをエスケープ
                field = field.Replace("\"", "\"\"");
                // 全体をダブルクォートで囲む
                return $"\"{field}\"";
            }
            return field; // そのままで大丈夫
        }


        /// <summary>
        /// アイテム説明CSV
        /// </summary>
        public void DescCsv()
        {
            string csv = "";

            // Rows come out in ascending ID order whatever the list order is.
            var aItems = Items.OrderBy(v => v.ID);

            csv += "ID,Key,Japanese(ja),DESC," + System.Environment.NewLine;

            foreach (var item in aItems)
            {
                //ID
                csv += item.ID.ToString() + ",";
                //キー
                csv += item.ID.ToString() +"_NAME" +",";

                //名前
                csv += UtilityManager.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, item.ID.ToString()) + ",";
                //アイテム説明
                var desc = EscapeCsvField(UtilityManager.Ins.MakeItemDesc(item.ID).Replace("\n", "/").Replace("\r\n", " / ")).Replace("\r","/").Replace("\n", "/");
                  
                // Newlines were already turned into "/", so only commas or quotes lead to quoting
                // here.
                csv += desc;

                //戦闘専用アイテムは注記を付ける
                if(item.eITEMTYPE == EITEMTYPE.BATTLE_ONLY)
                {
                    // The note is appended straight onto the description field with no separating
                    // comma.
                    csv += UtilityManager.Ins.GetString(COMDATA.ESTRINGTABLE.INPUT, COMDATA.ESYSTEM_TEXT_LOCALIZATION_KEY.SYSTEM_ITEM_NOTE);
                }

                csv += System.Environment.NewLine;
            }

            // With the default name, the output is ../ITEM_A_yyyyMMddHHmmss.csv.
            textSave(csv);
        }
    }
}
