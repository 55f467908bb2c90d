/*
 * Maintains amulet master data in a Unity ScriptableObject and rebuilds the reward tables that
 * hand amulets out. ImportAmulet reads the Source spreadsheet rows and refills the amulet list of
 * AmuletObject, the rank reward table, four multi shop tables, the deep labyrinth quest rooms and
 * several cut scene GETITEM rewards. It clears all of those targets first, because the steps that
 * follow only append. CreateAbilityInsert and Insert generate skill amulets from abilities into
 * this asset's own list, and UpdateAbility can later turn those into magic holders. SetAllAmulet
 * and SetAmulet act on GameManager's amulet master, while DescCsv and textSave dump descriptions
 * to a CSV file.
 */
using System.Collections.Generic;
using UnityEngine;
using COMDATA;
using QUEST;
using GUILD;
using DUNRANK;
using SHOP;
using CUT;
using System.Linq;
using System.IO;
using System;


namespace AMULET
{
    /// <summary>
    /// Editor asset holding an amulet list plus references to the other master assets that the
    /// import and reward methods write into; the menu entry creates a new instance named Amulet.
    /// </summary>
    [CreateAssetMenu(fileName = "Amulet", menuName = "Masters/Amulet")]
    public class AmuletMaster : ScriptableObject
    {
        /// <summary>
        /// Amulets generated by CreateAbilityInsert and read by UpdateAbility and DescCsv;
        /// ImportAmulet writes to AmuletObject's list instead, which is this list only when
        /// AmuletObject points back at this asset.
        /// </summary>
        public List<Amulet> Amulets = new List<Amulet>();
        /// <summary>
        /// Master whose Amulets list ImportAmulet clears and refills.
        /// </summary>
        public AmuletMaster AmuletObject;
        public ITEM.ItemMaster ItemObject;
        /// <summary>
        /// Ability source scanned by CreateAbilityInsert for IDs of 20000 and above.
        /// </summary>
        public ABILITY.AbilityMaster AbilityObject;
        /// <summary>
        /// Imported spreadsheet whose sheets and rows ImportAmulet walks in order; each row becomes
        /// a rank reward or an amulet, or is skipped when its AMULETTYPE is empty.
        /// </summary>
        public Entity_AMULET_NAME Source;
        /// <summary>
        /// Rank reward table; ImportAmulet empties RewadTable, then appends one entry per SLOT,
        /// CARD or GUILD row and one per amulet row with RANK above zero.
        /// </summary>
        public DungeonRankTableMaster DRTableObject;
        /// <summary>
        /// Holds the MULTI_01 to MULTI_04 shop tables that receive instant amulets by floor.
        /// </summary>
        public ShopTableMaster shopTable;
        /// <summary>
        /// Provides the deep labyrinth quests whose room drop rewards are cleared and refilled.
        /// </summary>
        public QuestMaster questMaster;
        /// <summary>
        /// Cut scenes whose GETITEM behaviors carry the floor 1 to 3 rewards and the incoming-event
        /// amulet rewards.
        /// </summary>
        public CutSceneMaster cutMaster;
        /// <summary>
        /// Separate cut scene master holding LABI_01, which collects every instant amulet that
        /// passes the cut scene type filter in ImportAmulet.
        /// </summary>
        public CutSceneMaster cutMaster_labi;

        /// <summary>
        /// Item IDs copied, one of each, into every ITEM_ADD_RANDOM amulet; set in the inspector.
        /// </summary>
        [SerializeField]
        private List<ITEM.EITEMID> _randomItems;

        /// <summary>
        /// Records every amulet not hidden from the library in the save data's archive record. The
        /// list is read from GameManager's amulet master rather than this asset, and the local
        /// variable hides the field of the same name.
        /// </summary>
        public void SetAllAmulet()
        {
            List<Amulet> Amulets = GameManager.Ins.amuletMaster.Amulets;
            SaveData saveData = GameManager.Ins.GetSaveData();
            foreach (Amulet amulet in Amulets)
            {
                // Amulets with LIBRARY_HIDDEN_FLG set are left out, so this method never puts them
                // in the archive.
                if (!amulet.LIBRARY_HIDDEN_FLG)
                {
                    saveData.archiverecord.EAMULETRECORD.Add(amulet.ID);
                }
            }
        }	
        /// <summary>
        /// Converts generated skill amulets into magic holders. An amulet qualifies when LOSTFLG is
        /// set, its first value is SKILL_ADD (the shape Insert builds) and its ability enhances a
        /// magic. The magic is looked up through the ability's ENHANCE_MAGICID, and the first value
        /// is rewritten in place to hold that one magic with EXCard set.
        /// </summary>
        public void UpdateAbility()
        {
            foreach (Amulet amulet in Amulets)
            {
                // Only the first value is examined, so each amulet must carry at least one value;
                // imported and generated amulets carry exactly one.
                if (amulet.LOSTFLG && amulet.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.SKILL_ADD)
                {
                    var abi = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == amulet.AMULETVALUES[0].ADD_SKILL);
                    // Abilities of any other value type keep their SKILL_ADD form.
                    if (abi.eVALUTYPE == ABILITY.EABILITYTYPE.MAGIC_ENHANCE)
                    {
                        var path = GameManager.Ins.magicMaster.MAGICs.Find(ma => ma.ID == abi.ENHANCE_MAGICID);
                        // A magic with zero MP cost stays a skill and the loop moves to the next
                        // amulet; the log text says it stays because its cost is zero.
                        if (path.MPCOST == 0)
                        {
                            Debug.Log(SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, path.ID.ToString()) + "はコスト0なのでステイ");
                            continue;
                        }
                        else if (path.EMAGIC_POWER_CALC_KIND == MAGIC.EMAGIC_POWER_CALC_KIND.DAMAGE_BY_MP_VALUE)
                        {
                            // Magic whose power is computed from the MP value also stays a skill,
                            // because its strength depends on the cost being paid.
                            Debug.Log(SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, path.ID.ToString()) + "はMPコストで威力変わるのでステイ");
                            continue;
                        }
                        // Clearing ADD_SKILL and switching the type together stop the amulet from
                        // also granting the skill; a fresh list replaces any earlier magic list,
                        // so the holder carries only this magic.
                        amulet.AMULETVALUES[0].ADD_SKILL = ABILITY.EABILITID.AB_NONE;
                        amulet.AMULETVALUES[0].eAMULETYTYPE = EAMULETYTYPE.MAGIC_HOLDER;
                        amulet.AMULETVALUES[0].eX_MAGIC_LIST = new List<MAGIC.EMAGICID>();
                        amulet.AMULETVALUES[0].eX_MAGIC_LIST.Add(path.ID);
                        amulet.AMULETVALUES[0].EXCard = true;
                        Debug.Log(SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, path.ID.ToString()) + "は改に変更！");
                    }
                }
            }
        }
        /// <summary>
        /// Writes the given text to ABILITY_&lt;filename&gt;_&lt;yyyyMMddHHmmss&gt;.csv in the
        /// parent of the process working directory. The writer opens in append mode, so two calls
        /// within the same second go to one file.
        /// </summary>
        public void textSave(string csv, string filename = "A")
        {
            //プロジェクトの1個上のフォルダ
            StreamWriter sw = new StreamWriter("../ABILITY_" + filename + "_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".csv", true);
            //ディレクトリ指定ファイル名は、年月日時分秒までの文字列です。
            sw.WriteLine(csv);
            // Close releases the file handle so the file can be opened again.
            sw.Flush();
            sw.Close();
        }

        /// <summary>
        /// Regenerates one skill amulet per ability with ID 20000 or above. Every amulet at ID 7000
        /// or above is removed first, then new IDs are handed out from 7000 in the order the
        /// abilities appear in AbilityObject, so reordering abilities renumbers the amulets.
        /// Example: abilities 20000, 20001 and 20100 in that order become amulets 7000 and 7001 for
        /// the first character ID and 7002 for the second.
        /// </summary>
        public void CreateAbilityInsert()
        {
            // Counter for consecutive amulet IDs; it rises only when an ability is inserted.
            int basic = 0;
            // Removing first keeps repeated runs from stacking copies of the generated range.
            Amulets.RemoveAll(a => (int)a.ID >= 7000);
            foreach (ABILITY.Ability ab in AbilityObject.ABILITIES)
            {
                // Abilities below 20000 produce no amulet.
                if ((int)ab.ID >= 20000)
                {
                    // Each block of 100 ability IDs maps to one character ID, in nine blocks from
                    // 20000 to 20899.
                    if ((int)ab.ID >= 20000 && (int)ab.ID < 20100)
                    {
                        Insert(ab, 7000 + basic, CHAR.ECHARAID.CH_Natsu);
                        basic++;
                    }
                    else if ((int)ab.ID >= 20100 && (int)ab.ID < 20200)
                    {
                        Insert(ab, 7000 + basic, CHAR.ECHARAID.CH_Lucy);
                        basic++;
                    }
                    else if ((int)ab.ID >= 20200 && (int)ab.ID < 20300)
                    {
                        Insert(ab, 7000 + basic, CHAR.ECHARAID.CH_Gray);
                        basic++;
                    }
                    else if ((int)ab.ID >= 20300 && (int)ab.ID < 20400)
                    {
                        Insert(ab, 7000 + basic, CHAR.ECHARAID.CH_Erza);
                        basic++;
                    }
                    else if ((int)ab.ID >= 20400 && (int)ab.ID < 20500)
                    {
                        Insert(ab, 7000 + basic, CHAR.ECHARAID.CH_Wendy);
                        basic++;
                    }
                    else if ((int)ab.ID >= 20500 && (int)ab.ID < 20600)
                    {
                        Insert(ab, 7000 + basic, CHAR.ECHARAID.CH_Gajil);
                        basic++;
                    }
                    else if ((int)ab.ID >= 20600 && (int)ab.ID < 20700)
                    {
                        Insert(ab, 7000 + basic, CHAR.ECHARAID.CH_Jubia);
                        basic++;
                    }
                    else if ((int)ab.ID >= 20700 && (int)ab.ID < 20800)
                    {
                        Insert(ab, 7000 + basic, CHAR.ECHARAID.CH_Mirajane);
                        basic++;
                    }
                    else if ((int)ab.ID >= 20800 && (int)ab.ID < 20900)
                    {
                        Insert(ab, 7000 + basic, CHAR.ECHARAID.CH_Laxus);
                        basic++;
                    }
                    else if ((int)ab.ID >= 20900)
                    {
                        // The last branch has no upper bound, so every ability at 20900 or above
                        // goes to the tenth character; together with the outer check, every
                        // ability of 20000 or above is inserted.
                        Insert(ab, 7000 + basic, CHAR.ECHARAID.CH_Gildarts);
                        basic++;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a generated amulet with LOSTFLG set, its effect at dungeon start, the ability's
        /// name and a single SKILL_ADD value pointing at the ability, which is the form
        /// UpdateAbility looks for. No icon is assigned, and the amulet is appended to this asset's
        /// list.
        /// </summary>
        private void Insert(ABILITY.Ability ab, int id, CHAR.ECHARAID eCHARAID)
        {
            Amulet amulet = new Amulet();
            // The int is cast straight to the enum, so IDs from 7000 upward need not match a named
            // EAMULETID member.
            amulet.ID = (EAMULETID)id;
            amulet.eCHARAID = eCHARAID;
            amulet.NAME = ab.NAME;
            amulet.LOSTFLG = true;
            amulet.eFFECT_TIMING = EEFFECT_TIMING.DUNGEON_START;
            amulet.AMULETVALUES = new List<AmuletValue>();
            AmuletValue amuletValue = new AmuletValue();
            amuletValue.eAMULETYTYPE = EAMULETYTYPE.SKILL_ADD;
            amuletValue.ADD_SKILL = ab.ID;
            amulet.AMULETVALUES.Add(amuletValue);
            Amulets.Add(amulet);
        }

        /// <summary>
        /// Quotes a CSV field only when it contains a comma, a double quote or a line feed, and
        /// doubles any inner quotes. Example: He said "hi" becomes "He said ""hi""", and a,b
        /// becomes "a,b"; plain text comes back unchanged.
        /// </summary>
        private static string EscapeCsvField(string field)
        {
            if (field.Contains(",") || field.Contains("\"") || field.Contains("\n"))
            {
                // ダブルクォートは２つにしてエスケープ
                field = field.Replace("\"", "\"\"");
                return "\"" + field + "\"";
            }
            return field;
        }

        /// <summary>
        /// Builds a CSV of amulet descriptions sorted by enum ID, skips library-hidden amulets, and
        /// saves the result through textSave with file name part A. Each row holds the ID, a key
        /// formed as the ID plus _NAME, the localized name looked up by ID in the INPUT string
        /// table, the default ability and the escaped effect text. The header names four columns
        /// and ends with a comma, so the effect text falls in its unnamed fifth cell.
        /// </summary>
        public void DescCsv()
        {
            string csv = "";
            var ad = Amulets.OrderBy(v => v.ID);
            // ヘッダーを追加
            csv += "ID,Key,Japanese(ja),DESC," + Environment.NewLine;
            foreach (Amulet Amulet in ad)
            {
                if (!Amulet.LIBRARY_HIDDEN_FLG)
                {
                    csv += Amulet.ID.ToString() + ",";
                    csv += Amulet.ID.ToString() + "_NAME,";
                    csv += SingletonMonoBehaviour<UtilityManager>.Ins.GetString_N(COMDATA.ESTRINGTABLE.INPUT, Amulet.ID.ToString()) + ",";
                    csv += Amulet.DEFAULT_ABILITY.ToString() + ",";
                    // Line breaks become slashes before escaping. Because the line feed is
                    // replaced first, a CRLF pair turns into CR plus slash and then into two
                    // slashes, so A CRLF B yields A//B, while a lone LF or CR yields A/B. The
                    // escape step then quotes only for commas or quotes.
                    csv += EscapeCsvField(SingletonMonoBehaviour<UtilityManager>.Ins.MakeAmuletEffect(Amulet).Replace("\n", "/").Replace("\r\n", " / ").Replace("\r", "/"));
                    csv += Environment.NewLine;
                }
            }
            textSave(csv, "A");
        }

        /// <summary>
        /// Rebuilds the amulet data, and every place that hands amulets out, from the Source
        /// spreadsheet. The amulet list, rank reward table, cut scene GETITEM rewards, first elite
        /// rooms of floors 1 to 4, the four multi shop amulet lists and the item-select room
        /// rewards are emptied before any row is read. An unknown enum name in any parsed column
        /// throws and stops the import partway, leaving the targets cleared and only partly
        /// refilled.
        /// </summary>
        public void ImportAmulet()
        {
            AmuletObject.Amulets.Clear();
            DRTableObject.RewadTable.Clear();
            // The cut scene and elite clears run before the row loop because the setters called
            // below only add entries.
            ClearCutFM_GETITEM();
            ClearCutLabi_GETITEM();
            ClearEleteEnemy_Reward();
            ClearCutINCOMMING_GETITEM();

            // Each multi shop's amulet list is emptied; Find must locate all four tables or the
            // chained access throws.
            shopTable.SHOPTABLES.Find(s => s.ID == ESHOPTABLEID.MULTI_01).amuletShopTable.aMULETROBs.Clear();
            shopTable.SHOPTABLES.Find(s => s.ID == ESHOPTABLEID.MULTI_02).amuletShopTable.aMULETROBs.Clear();
            shopTable.SHOPTABLES.Find(s => s.ID == ESHOPTABLEID.MULTI_03).amuletShopTable.aMULETROBs.Clear();
            shopTable.SHOPTABLES.Find(s => s.ID == ESHOPTABLEID.MULTI_04).amuletShopTable.aMULETROBs.Clear();

            // Every reward in the item-select rooms of the deep labyrinth quest is cleared, not
            // only amulet rewards, since SetQuest refills these rooms per floor; elite rooms are
            // handled separately by ClearEleteEnemy_Reward.
            questMaster.Quests.Find(qs => qs.ID == EQUESTID.QS_DEEP_LABYRINTH).QUESTDETAILs
            .ForEach(qd =>
                {
                    qd.eROOMTYPEs.ForEach(f =>
                        {
                            if (f.eROOMTYPE == EV.EROOMTYPE.ITEM_SELECT) { f.DROPREWARD.REWARD_DATA.Clear(); }
                        }
                    );
                }
            );

            foreach (Entity_AMULET_NAME.Sheet sheet in Source.sheets)
            {
                foreach (Entity_AMULET_NAME.Param param in sheet.list)
                {
                    // Rows with an empty AMULETTYPE are skipped entirely.
                    if (param.AMULETTYPE != "")
                    {
                        List<ESHOPTABLEID> eSHOPTABLEIDs = new List<ESHOPTABLEID>();
                        List<int> floorNo = new List<int>();

                        // One reward entry is made per row, but it is only added to the table for
                        // SLOT, CARD and GUILD rows or for an amulet with positive RANK.
                        RewadTable rewadTable = new RewadTable();
                        switch (param.AMULETTYPE)
                        {
                            // SLOT, CARD and GUILD rows describe rank rewards only and create no
                            // amulet.
                            case "SLOT":
                                {
                                    rewadTable.eAMULETID = EAMULETID.AM_NONE;
                                    rewadTable.RANK = param.RANK;
                                    rewadTable.rANK_REWARD_TYPEl = RANK_REWARD_TYPE.SLOT;
                                    DRTableObject.RewadTable.Add(rewadTable);
                                    break;
                                }
                            case "CARD":
                                {
                                    rewadTable.eAMULETID = EAMULETID.AM_NONE;
                                    rewadTable.RANK = param.RANK;
                                    rewadTable.rANK_REWARD_TYPEl = RANK_REWARD_TYPE.MAGIC;
                                    // A CARD row reuses the EX_MAGIC_HOLDER_1_ID column for the
                                    // magic it grants.
                                    rewadTable.eMAGICID = (MAGIC.EMAGICID)Enum.Parse(typeof(MAGIC.EMAGICID), param.EX_MAGIC_HOLDER_1_ID);
                                    DRTableObject.RewadTable.Add(rewadTable);
                                    break;
                                }
                            case "GUILD":
                                {
                                    rewadTable.eAMULETID = EAMULETID.AM_NONE;
                                    rewadTable.RANK = param.RANK;
                                    rewadTable.rANK_REWARD_TYPEl = RANK_REWARD_TYPE.GUILD;
                                    // A GUILD row reuses the EEFFECT_TIMING column for the guild
                                    // name.
                                    rewadTable.eGUILDID = (GUILD.EGUILDID)Enum.Parse(typeof(GUILD.EGUILDID), param.EEFFECT_TIMING);
                                    DRTableObject.RewadTable.Add(rewadTable);
                                    break;
                                }
                            default:
                                {
                                    Amulet amulet = new Amulet();
                                    // Any other AMULETTYPE marks an amulet row, and its AMULETID
                                    // must name an EAMULETID member.
                                    amulet.ID = (EAMULETID)Enum.Parse(typeof(EAMULETID), param.AMULETID);
                                    switch (amulet.ID)
                                    {
                                        // These six IDs are hidden from the library whatever the
                                        // L_HIDE column says; L_HIDE below can hide more, but
                                        // nothing unhides them.
                                        case EAMULETID.AM_MULTI_56:
                                        case EAMULETID.AM_MULTI_57:
                                        case EAMULETID.AM_MULTI_58:
                                        case EAMULETID.AM_MULTI_59:
                                        case EAMULETID.AM_MULTI_60:
                                        case EAMULETID.AM_MULTI_61:
                                            {
                                                amulet.LIBRARY_HIDDEN_FLG = true;
                                                break;
                                            }
                                    }

                                    AmuletValue amuletValue = new AmuletValue();
                                    amulet.AMULETVALUES = new List<AmuletValue>();
                                    // AMULETTYPE must match an EAMULETYTYPE name exactly, since
                                    // only the three strings handled above are treated specially.
                                    amuletValue.eAMULETYTYPE = (EAMULETYTYPE)Enum.Parse(typeof(EAMULETYTYPE), param.AMULETTYPE);
                                    // An empty DEFAULT_ABILITY keeps the field's default, while an
                                    // empty CHARAID sets CH_None explicitly.
                                    if (param.DEFAULT_ABILITY != "") { amulet.DEFAULT_ABILITY = (ABILITY.EABILITID)Enum.Parse(typeof(ABILITY.EABILITID), param.DEFAULT_ABILITY); }
                                    if (param.CHARAID != "") { amulet.eCHARAID = (CHAR.ECHARAID)Enum.Parse(typeof(CHAR.ECHARAID), param.CHARAID); }
                                    else { amulet.eCHARAID = CHAR.ECHARAID.CH_None; }

                                    // RANK above zero also lists the amulet as a rank reward of
                                    // type AMULET.
                                    if (param.RANK > 0)
                                    {
                                        rewadTable.eAMULETID = amulet.ID;
                                        rewadTable.RANK = param.RANK;
                                        rewadTable.rANK_REWARD_TYPEl = RANK_REWARD_TYPE.AMULET;
                                        DRTableObject.RewadTable.Add(rewadTable);
                                    }

                                    // INSTANT set to 1 marks the amulet as instant and stores its
                                    // BUY price; only instant amulets reach the shops, quests and
                                    // cut scenes below.
                                    if (param.INSTANT == 1)
                                    {
                                        amulet.INSTANT_FLG = true;
                                        amulet.BUYC = param.BUY;
                                    }

                                    // Each type reads a different set of columns. Integer types
                                    // cast VALUE to int, which drops any fraction, so a sheet
                                    // value of 2.7 stores 2, while the types further down keep the
                                    // full value in F_VALUE. Types not listed, and the skipped
                                    // ones, get no value and no icon.
                                    switch (amuletValue.eAMULETYTYPE)
                                    {
                                        case EAMULETYTYPE.ITEM_ADD:
                                            {
                                                amulet.ICON = SetImage(amulet.ID.ToString());
                                                amuletValue.EITEMIDs = new List<ItemData>();
                                                var item = new ItemData();
                                                // ITEM_ADD grants one unit of the single item named
                                                // in ITEM_ID.
                                                item.eITEMID = (ITEM.EITEMID)Enum.Parse(typeof(ITEM.EITEMID), param.ITEM_ID);
                                                item.Number = 1;
                                                amuletValue.EITEMIDs.Add(item);
                                                break;
                                            }
                                        case EAMULETYTYPE.ITEM_ADD_RANDOM:
                                            {
                                                amulet.ICON = SetImage(amulet.ID.ToString());
                                                amuletValue.EITEMIDs = new List<ItemData>();
                                                // VALUE is stored alongside the full candidate list
                                                // copied from _randomItems.
                                                amuletValue.VALUE = (int)param.VALUE;
                                                foreach (ITEM.EITEMID eitemid in _randomItems)
                                                {
                                                    var item = new ItemData();
                                                    item.eITEMID = eitemid;
                                                    item.Number = 1;
                                                    amuletValue.EITEMIDs.Add(item);
                                                }
                                                break;
                                            }
                                        case EAMULETYTYPE.HPHEAL:
                                        case EAMULETYTYPE.LANTAN:
                                        case EAMULETYTYPE.ITEM_SLOT:
                                        case EAMULETYTYPE.ATK:
                                        case EAMULETYTYPE.DEF:
                                        case EAMULETYTYPE.HPMAX:
                                        case EAMULETYTYPE.MPMAX:
                                        case EAMULETYTYPE.START_LACRIMA:
                                        case EAMULETYTYPE.LINK:
                                        case EAMULETYTYPE.MAGE:
                                        case EAMULETYTYPE.SKILL_COST:
                                            {
                                                amuletValue.VALUE = (int)param.VALUE;
                                                amulet.ICON = SetImage(amulet.ID.ToString());
                                                break;
                                            }
                                        case EAMULETYTYPE.EVENT_ITEM:
                                            {
                                                amuletValue.VALUE = (int)param.VALUE;
                                                amulet.ICON = SetImage(amulet.ID.ToString());
                                                // Event items take the CLEAR_FLG_M00 cut scene as
                                                // their clear condition.
                                                amulet.CON_CLEAR_CUTID = ECUTID.CLEAR_FLG_M00;
                                                break;
                                            }
                                        case EAMULETYTYPE.LUCKY:
                                        case EAMULETYTYPE.LACRIMA_ADD:
                                        case EAMULETYTYPE.SHOP_DISCOUNT:
                                        case EAMULETYTYPE.HPHEAL_PER:
                                        case EAMULETYTYPE.RESURRECTION:
                                            {
                                                // These types keep the unrounded VALUE in F_VALUE.
                                                amuletValue.F_VALUE = param.VALUE;
                                                amulet.ICON = SetImage(amulet.ID.ToString());
                                                break;
                                            }
                                        case EAMULETYTYPE.MAGIC_ENHANCE:
                                            {
                                                amuletValue.eX_MAGVALUE = new List<EX_MAGVALUE>();
                                                var ev = new EX_MAGVALUE();
                                                ev.eMAGICID = (MAGIC.EMAGICID)Enum.Parse(typeof(MAGIC.EMAGICID), param.EX_MAGVALUE_ID);
                                                ev.Value = param.EX_MAGVALUE_VALUE;
                                                amuletValue.eX_MAGVALUE.Add(ev);
                                                amulet.ICON = SetImage(amulet.ID.ToString());
                                                break;
                                            }
                                        case EAMULETYTYPE.MAGIC_HOLDER:
                                            {
                                                amulet.ICON = SetImage(amulet.ID.ToString());
                                                amuletValue.eX_MAGIC_LIST = new List<MAGIC.EMAGICID>();
                                                amuletValue.eX_MAGIC_LIST.Add((MAGIC.EMAGICID)Enum.Parse(typeof(MAGIC.EMAGICID), param.EX_MAGIC_HOLDER_1_ID));
                                                // A second held magic is added only when its column
                                                // is not blank after trimming; the first column is
                                                // always parsed.
                                                if (param.EX_MAGIC_HOLDER_2_ID.Trim() != "") { amuletValue.eX_MAGIC_LIST.Add((MAGIC.EMAGICID)Enum.Parse(typeof(MAGIC.EMAGICID), param.EX_MAGIC_HOLDER_2_ID)); }
                                                break;
                                            }
                                        case EAMULETYTYPE.MAGIC_CHANGE:
                                            {
                                                // MAGIC_CHANGE is the only handled type that sets no
                                                // ICON.
                                                amuletValue.MagicChange = new MagicChange();
                                                amuletValue.MagicChange.BaseMagic = (MAGIC.EMAGICID)Enum.Parse(typeof(MAGIC.EMAGICID), param.BasicMagic_ID);
                                                amuletValue.MagicChange.ChangeMagic = (MAGIC.EMAGICID)Enum.Parse(typeof(MAGIC.EMAGICID), param.ChangeMagic_ID);
                                                break;
                                            }
                                        case EAMULETYTYPE.MAGIC_ENHANCE_ELEMENT:
                                            {
                                                amulet.ICON = SetImage(amulet.ID.ToString());
                                                amuletValue.eX_MAG_ELEMENT_VALUEs = new List<EX_MAG_ELEMENT_VALUE>();
                                                var ev = new EX_MAG_ELEMENT_VALUE();
                                                // The element bonus comes from VALUE, whereas
                                                // MAGIC_ENHANCE reads EX_MAGVALUE_VALUE.
                                                ev.eELEMENT = (EELEMENT)Enum.Parse(typeof(EELEMENT), param.EX_MAG_ELEMENT);
                                                ev.Value = (int)param.VALUE;
                                                amuletValue.eX_MAG_ELEMENT_VALUEs.Add(ev);
                                                break;
                                            }
                                        case EAMULETYTYPE.SKILL_ADD:
                                            {
                                                amuletValue.ADD_SKILL = (ABILITY.EABILITID)Enum.Parse(typeof(ABILITY.EABILITID), param.ADD_SKILL);
                                                amuletValue.VALUE = (int)param.VALUE;
                                                amulet.ICON = SetImage(amulet.ID.ToString());
                                                break;
                                            }	
                                        //使ってないのはスキップ
                                        case EAMULETYTYPE.MONEY:
                                        case EAMULETYTYPE.MAXHP:
                                        case EAMULETYTYPE.DODGE:
                                        case EAMULETYTYPE.TEMP_MAGIC:
                                        case EAMULETYTYPE.LUC:
                                            {
                                                break;
                                            }
                                    }
                                    // Effect timing is parsed for every amulet row, so
                                    // EEFFECT_TIMING must be filled even when the type needs no
                                    // timing.
                                    amulet.eFFECT_TIMING = (EEFFECT_TIMING)Enum.Parse(typeof(EEFFECT_TIMING), param.EEFFECT_TIMING);
                                    if (param.L_HIDE == 1) { amulet.LIBRARY_HIDDEN_FLG = true; }
                                    amulet.NAME = param.NAME;
                                    // Each imported amulet ends up with exactly one value, which
                                    // the AMULETVALUES[0] reads below and in UpdateAbility rely
                                    // on.
                                    amulet.AMULETVALUES.Add(amuletValue);
                                    AmuletObject.Amulets.Add(amulet);
                                    if (amulet.INSTANT_FLG)
                                    {
                                        // A FLOOR_n column equal to 1 places the amulet on floor
                                        // n, meaning shop table MULTI_0n and that floor's quest
                                        // rooms; floors are collected in order 1 to 4.
                                        if (param.FLOOR_1 == 1) { eSHOPTABLEIDs.Add(ESHOPTABLEID.MULTI_01); floorNo.Add(1); }
                                        if (param.FLOOR_2 == 1) { eSHOPTABLEIDs.Add(ESHOPTABLEID.MULTI_02); floorNo.Add(2); }
                                        if (param.FLOOR_3 == 1) { eSHOPTABLEIDs.Add(ESHOPTABLEID.MULTI_03); floorNo.Add(3); }
                                        if (param.FLOOR_4 == 1) { eSHOPTABLEIDs.Add(ESHOPTABLEID.MULTI_04); floorNo.Add(4); }

                                        // Shop placement is done first, then each floor adds its
                                        // quest room and elite rewards.
                                        eSHOPTABLEIDs.ForEach(es => SetShopTable(es, amulet.ID));
                                        floorNo.ForEach(f =>
                                        {
                                            SetQuest(f, amulet.ID);
                                            SetEleteEnemy_Reward(f, amulet.ID);

                                            // Cut scene rewards are filtered by type. Amulets
                                            // without element values are added unless their type
                                            // is LANTAN, HPHEAL_PER or RESURRECTION, and element
                                            // amulets are added only for FIRE. Example: an instant
                                            // HPHEAL_PER amulet on floor 2 still reaches the floor
                                            // 2 shop and quest rooms, but no cut scene.
                                            if (amulet.AMULETVALUES[0].eX_MAG_ELEMENT_VALUEs == null)
                                            {
                                                if (amulet.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.LANTAN ||
                                                    amulet.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.HPHEAL_PER ||
                                                    amulet.AMULETVALUES[0].eAMULETYTYPE == EAMULETYTYPE.RESURRECTION)
                                                {
                                                    Debug.Log("除外:" + amulet.ID.ToString());
                                                }
                                                else
                                                {
                                                    // Floor 4 has no FM cut scene, so only LABI_01
                                                    // receives the amulet there. LABI_01 gets one entry
                                                    // per qualifying floor, so an amulet on three floors
                                                    // appears in it three times.
                                                    SetCutFM_GETITEM(f, amulet.ID);
                                                    SetCutLabi_GETITEM(amulet.ID);
                                                    Debug.Log("追加:" + amulet.ID.ToString());
                                                }
                                            }
                                            else
                                            {
                                                if (amulet.AMULETVALUES[0].eX_MAG_ELEMENT_VALUEs[0].eELEMENT == EELEMENT.FIRE)
                                                {
                                                    SetCutFM_GETITEM(f, amulet.ID);
                                                    SetCutLabi_GETITEM(amulet.ID);
                                                    Debug.Log("追加:" + amulet.ID.ToString());
                                                }
                                                else
                                                {
                                                    Debug.Log("除外:" + amulet.ID.ToString() + ":" + amulet.AMULETVALUES[0].eX_MAG_ELEMENT_VALUEs[0].eELEMENT.ToString());
                                                }
                                            }
                                            // Floor 4 amulets also go into the six incoming-event
                                            // cut scenes, and floor 3 amulets into
                                            // SELECT_OK_AMULET, without the type filter above.
                                            if (f == 4)
                                            {
                                                SetCutINCOMMING_GETITEM(CUT.ECUTID.EVENT_INCOMING_FT_03, amulet.ID);
                                                SetCutINCOMMING_GETITEM(CUT.ECUTID.EVENT_INCOMING_BP_03, amulet.ID);
                                                SetCutINCOMMING_GETITEM(CUT.ECUTID.EVENT_INCOMING_ST_03, amulet.ID);
                                                SetCutINCOMMING_GETITEM(CUT.ECUTID.EVENT_INCOMING_RS_03, amulet.ID);
                                                SetCutINCOMMING_GETITEM(CUT.ECUTID.EVENT_INCOMING_MH_03, amulet.ID);
                                                SetCutINCOMMING_GETITEM(CUT.ECUTID.EVENT_INCOMING_CS_03, amulet.ID);
                                            }
                                            if (f == 3)
                                            {
                                                SetCutINCOMMING_GETITEM(CUT.ECUTID.SELECT_OK_AMULET, amulet.ID);
                                            }
                                        }
                                        );
                                    }
                                    break;
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes amulet rewards for AM_MULTI_50 through AM_MULTI_64 from every room of both the
        /// deep labyrinth quest and its EN variant, undoing what SetAmulet adds; other reward types
        /// and other amulets stay.
        /// </summary>
        public void DelQuest()
        {
            foreach (Quest quest in questMaster.Quests.Where(qs => qs.ID == EQUESTID.QS_DEEP_LABYRINTH || qs.ID == EQUESTID.QS_DEEP_LABYRINTH_EN))
            {
                foreach (QuestDetails questDetails in quest.QUESTDETAILs)
                {
                    foreach (QuestRoomTypeDetails questRoomTypeDetails in questDetails.eROOMTYPEs)
                    {
                        questRoomTypeDetails.DROPREWARD.REWARD_DATA.RemoveAll(d =>
                            d.eREWARDTYPE == EREWARDTYPE.AMULET &&
                                    (d.eAMULETID == EAMULETID.AM_MULTI_50 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_51 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_52 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_53 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_54 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_55 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_56 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_57 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_58 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_59 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_60 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_61 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_62 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_63 ||
                                        d.eAMULETID == EAMULETID.AM_MULTI_64
                                    )
                        );
                    }
                }
            }
        }
        /// <summary>
        /// Adds the amulet as a reward with probability 1 and NO_DUPLICATION to every item-select
        /// and elite-enemy room of each detail whose FloorNumber equals f in the deep labyrinth
        /// quest. The quest must exist because the result of Find is used directly, while a floor
        /// with no matching detail simply adds nothing.
        /// </summary>
        private void SetQuest(int f, EAMULETID eAMULETID)
        {
            questMaster.Quests.Find(qs => qs.ID == EQUESTID.QS_DEEP_LABYRINTH).QUESTDETAILs
                .ForEach(qd =>
                {
                    if (qd.FloorNumber == f)
                    {
                        qd.eROOMTYPEs.ForEach(r =>
                        {
                            if (r.eROOMTYPE == EV.EROOMTYPE.ITEM_SELECT)
                            {
                                RewardData rewardData = new RewardData();
                                rewardData.eREWARDTYPE = EREWARDTYPE.AMULET;
                                rewardData.eAMULETID = eAMULETID;
                                rewardData.NO_DUPLICATION = true;
                                rewardData.PROB = 1.0f;
                                r.DROPREWARD.REWARD_DATA.Add(rewardData);
                            }
                            if (r.eROOMTYPE == EV.EROOMTYPE.ENEMY_ELITE)
                            {
                                RewardData rewardData = new RewardData();
                                rewardData.eREWARDTYPE = EREWARDTYPE.AMULET;
                                rewardData.eAMULETID = eAMULETID;
                                rewardData.NO_DUPLICATION = true;
                                rewardData.PROB = 1.0f;
                                r.DROPREWARD.REWARD_DATA.Add(rewardData);
                            }
                        }
                        );
                    }
                }
                );
        }

        /// <summary>
        /// Strips amulet rewards from the first elite room of floors 1 to 4 and leaves other reward
        /// types in place; each floor and elite room must exist or the chained Find calls throw.
        /// </summary>
        private void ClearEleteEnemy_Reward()
        {
            questMaster.Quests.Find(qs => qs.ID == EQUESTID.QS_DEEP_LABYRINTH).QUESTDETAILs
                .Find(qd => qd.FloorNumber == 1).eROOMTYPEs
                .Find(r => r.eROOMTYPE == EV.EROOMTYPE.ENEMY_ELITE).DROPREWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);

            questMaster.Quests.Find(qs => qs.ID == EQUESTID.QS_DEEP_LABYRINTH).QUESTDETAILs
                .Find(qd => qd.FloorNumber == 2).eROOMTYPEs
                .Find(r => r.eROOMTYPE == EV.EROOMTYPE.ENEMY_ELITE).DROPREWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);

            questMaster.Quests.Find(qs => qs.ID == EQUESTID.QS_DEEP_LABYRINTH).QUESTDETAILs
                .Find(qd => qd.FloorNumber == 3).eROOMTYPEs
                .Find(r => r.eROOMTYPE == EV.EROOMTYPE.ENEMY_ELITE).DROPREWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);

            questMaster.Quests.Find(qs => qs.ID == EQUESTID.QS_DEEP_LABYRINTH).QUESTDETAILs
                .Find(qd => qd.FloorNumber == 4).eROOMTYPEs
                .Find(r => r.eROOMTYPE == EV.EROOMTYPE.ENEMY_ELITE).DROPREWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);
        }

        /// <summary>
        /// Appends one amulet reward to the first elite room of floor f; unlike SetQuest it touches
        /// only that one room, and the floor must exist.
        /// </summary>
        private void SetEleteEnemy_Reward(int f, EAMULETID eAMULETID)
        {
            List<RewardData> rd = questMaster.Quests.Find(qs => qs.ID == EQUESTID.QS_DEEP_LABYRINTH).QUESTDETAILs
                .Find(qd => qd.FloorNumber == f).eROOMTYPEs
                .Find(r => r.eROOMTYPE == EV.EROOMTYPE.ENEMY_ELITE).DROPREWARD.REWARD_DATA;

            RewardData rewardData = new RewardData();
            rewardData.eREWARDTYPE = EREWARDTYPE.AMULET;
            rewardData.eAMULETID = eAMULETID;
            rewardData.PROB = 1.0f;
            rewardData.NO_DUPLICATION = true;
            rd.Add(rewardData);
        }

        /// <summary>
        /// Removes only amulet rewards from LABI_01's first GETITEM behavior and keeps any other
        /// rewards.
        /// </summary>
        private void ClearCutLabi_GETITEM()
        {
            cutMaster_labi.CSs.Find(c => c.ID == ECUTID.LABI_01).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);
        }

        /// <summary>
        /// Clears all rewards, not just amulets, from the GETITEM behaviors of the three chapter 3
        /// FM cut scenes that SetCutFM_GETITEM fills for floors 1 to 3.
        /// </summary>
        private void ClearCutFM_GETITEM()
        {
            cutMaster.CSs.Find(c => c.ID == ECUTID.CHAPTER_3_1_FM).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.Clear();
            cutMaster.CSs.Find(c => c.ID == ECUTID.CHAPTER_3_2_FM).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.Clear();
            cutMaster.CSs.Find(c => c.ID == ECUTID.CHAPTER_3_3_FM).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.Clear();
        }

        /// <summary>
        /// Removes amulet rewards from the six incoming-event cut scenes and SELECT_OK_AMULET, the
        /// same seven targets that SetCutINCOMMING_GETITEM fills.
        /// </summary>
        private void ClearCutINCOMMING_GETITEM()
        {
            cutMaster.CSs.Find(c => c.ID == ECUTID.EVENT_INCOMING_FT_03).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);
            cutMaster.CSs.Find(c => c.ID == ECUTID.EVENT_INCOMING_BP_03).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);
            cutMaster.CSs.Find(c => c.ID == ECUTID.EVENT_INCOMING_ST_03).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);
            cutMaster.CSs.Find(c => c.ID == ECUTID.EVENT_INCOMING_RS_03).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);
            cutMaster.CSs.Find(c => c.ID == ECUTID.EVENT_INCOMING_CS_03).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);
            cutMaster.CSs.Find(c => c.ID == ECUTID.EVENT_INCOMING_MH_03).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);
            cutMaster.CSs.Find(c => c.ID == ECUTID.SELECT_OK_AMULET).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM).REWARD.REWARD_DATA.RemoveAll(r => r.eREWARDTYPE == EREWARDTYPE.AMULET);
        }

        /// <summary>
        /// Adds the amulet to LABI_01's GETITEM rewards; a missing behavior is skipped, but the cut
        /// scene itself must exist.
        /// </summary>
        private void SetCutLabi_GETITEM(EAMULETID eAMULETID)
        {
            Behavior behavior = cutMaster_labi.CSs.Find(c => c.ID == ECUTID.LABI_01).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM);
            if (behavior != null)
            {
                QUEST.RewardData rewardData = new QUEST.RewardData();
                rewardData.eREWARDTYPE = QUEST.EREWARDTYPE.AMULET;
                rewardData.eAMULETID = eAMULETID;
                rewardData.PROB = 1.0f;
                rewardData.NO_DUPLICATION = true;
                behavior.REWARD.REWARD_DATA.Add(rewardData);
            }
        }

        /// <summary>
        /// Places the AM_MULTI_50 to 64 amulets from GameManager's master into deep labyrinth
        /// floors by group: 50 to 54 on floors 1 to 3, 55 to 59 on floors 2 and 3, and 60 to 64 on
        /// floor 3 only. Every call appends, so running it again adds the entries a second time
        /// unless DelQuest runs first.
        /// </summary>
        public void SetAmulet()
        {
            foreach (Amulet amul in (from a in SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets where a.ID == EAMULETID.AM_MULTI_50 || a.ID == EAMULETID.AM_MULTI_51 || a.ID == EAMULETID.AM_MULTI_52 || a.ID == EAMULETID.AM_MULTI_53 || a.ID == EAMULETID.AM_MULTI_54 select a))
            {
                SetQuest(1, amul.ID);
                SetQuest(2, amul.ID);
                SetQuest(3, amul.ID);
            }

            foreach (Amulet amul in (from a in SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets where a.ID == EAMULETID.AM_MULTI_55 || a.ID == EAMULETID.AM_MULTI_56 || a.ID == EAMULETID.AM_MULTI_57 || a.ID == EAMULETID.AM_MULTI_58 || a.ID == EAMULETID.AM_MULTI_59 select a))
            {
                SetQuest(2, amul.ID);
                SetQuest(3, amul.ID);
            }

            foreach (Amulet amul in (from a in SingletonMonoBehaviour<GameManager>.Ins.amuletMaster.Amulets where a.ID == EAMULETID.AM_MULTI_60 || a.ID == EAMULETID.AM_MULTI_61 || a.ID == EAMULETID.AM_MULTI_62 || a.ID == EAMULETID.AM_MULTI_63 || a.ID == EAMULETID.AM_MULTI_64 select a))
            {
                SetQuest(3, amul.ID);
            }
        }

        /// <summary>
        /// Adds the amulet to the first GETITEM behavior of the given cut scene in cutMaster,
        /// skipping only when that behavior is missing.
        /// </summary>
        private void SetCutINCOMMING_GETITEM(CUT.ECUTID eCUTID, EAMULETID eAMULETID)
        {
            Behavior behavior = null;
            behavior = cutMaster.CSs.Find(c => c.ID == eCUTID).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM);
            if (behavior != null)
            {
                QUEST.RewardData rewardData = new QUEST.RewardData();
                rewardData.eREWARDTYPE = QUEST.EREWARDTYPE.AMULET;
                rewardData.eAMULETID = eAMULETID;
                rewardData.PROB = 1.0f;
                rewardData.NO_DUPLICATION = true;
                behavior.REWARD.REWARD_DATA.Add(rewardData);
            }
        }

        /// <summary>
        /// Maps floors 1 to 3 to the chapter 3 FM cut scenes; any other floor, including 4, leaves
        /// behavior null, so nothing is added.
        /// </summary>
        private void SetCutFM_GETITEM(int f, EAMULETID eAMULETID)
        {
            Behavior behavior = null;
            switch (f)
            {
                case 1:
                    {
                        behavior = cutMaster.CSs.Find(c => c.ID == ECUTID.CHAPTER_3_1_FM).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM);
                        break;
                    }
                case 2:
                    {
                        behavior = cutMaster.CSs.Find(c => c.ID == ECUTID.CHAPTER_3_2_FM).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM);
                        break;
                    }
                case 3:
                    {
                        behavior = cutMaster.CSs.Find(c => c.ID == ECUTID.CHAPTER_3_3_FM).BEHAVIORs.Find(b => b.TYPE == EBHAVIORTYPE.GETITEM);
                        break;
                    }
            }
            if (behavior != null)
            {
                RewardData rewardData = new RewardData();
                rewardData.eREWARDTYPE = EREWARDTYPE.AMULET;
                rewardData.eAMULETID = eAMULETID;
                rewardData.PROB = 1.0f;
                rewardData.NO_DUPLICATION = true;
                behavior.REWARD.REWARD_DATA.Add(rewardData);
            }
        }

        /// <summary>
        /// Adds the amulet to a shop's amulet pool with weight 10 and count 1, and sets the shop to
        /// offer one amulet; NUM is rewritten to 1 on every call.
        /// </summary>
        private void SetShopTable(ESHOPTABLEID id, EAMULETID aid)
        {
            AMULETROB aMULETROB = new AMULETROB();
            aMULETROB.ID = aid;
            aMULETROB.PROB = 10.0f;
            aMULETROB.Num = 1;

            shopTable.SHOPTABLES.Find(s => s.ID == id).amuletShopTable.aMULETROBs.Add(aMULETROB);
            shopTable.SHOPTABLES.Find(s => s.ID == id).amuletShopTable.NUM = 1;
        }
        /// <summary>
        /// Loads the sprite at Resources/IMG_Amulet/&lt;name&gt;, where ImportAmulet passes the
        /// amulet ID's enum name; when no sprite exists it logs and returns null, which leaves the
        /// amulet without an icon.
        /// </summary>
        private Sprite SetImage(string name)
        {
            Sprite _lockImage = null;
            string lockImagePath = "IMG_Amulet/" + name;
            // The first load only tests that the sprite exists; the second fetches the sprite to
            // return.
            if (Resources.Load<Sprite>(lockImagePath) != null)
            {
                _lockImage = Resources.Load<Sprite>(lockImagePath);
            }
            else
            {
                Debug.Log(name + "is not found!" );
            }
            return _lockImage;
        }
    }
}
