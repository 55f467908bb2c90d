/*
 * Holds one save slot's whole player state as a Unity component with serialized fields, together
 * with the small serializable data classes that battle, quest and shop code store in it.
 * Initialized builds a new game: one starting character with its first level-0 ability, empty
 * inventories, starting slot counts, starter amulets from master data, and the fixed guild's quest
 * offers filtered for this save. Each Set* method first passes an UpdateArchiveRecordData_in to
 * archiverecord and then, in most cases, stores the value, so archiverecord must exist before any
 * of them runs. TempBattleData and TempQuestData carry in-progress state for resuming, and
 * RecoverItem and RecoverTakeAway write back into the save returned by GameManager. The Clone
 * methods use MemberwiseClone, so a copy shares its lists and objects with the source.
 */
using System.Collections.Generic;
using UnityEngine;
using CHAR;
using LA;
using UnityEngine.UI;
using System.Linq;
using MAGIC;
using COMDATA;
using ITEM;
using static SaveData;
using ENEMY;
using static UnityEngine.Random;
using static UnityEngine.UI.GridLayoutGroup;
using System;
//セーブデータ

/// <summary>
/// セーブデータ
/// </summary>
/// 
[System.Serializable]
public class SaveData : MonoBehaviour
{
    /// <summary>
    /// AddInfomation appends to this list on every call, in call order, without removing
    /// duplicates.
    /// </summary>
    public List<INFO.InfomationData> infomationDatas = new List<INFO.InfomationData>();
    public ReleasFeature releasFeature = new ReleasFeature();

    //GameマネージャーのSaveData書き換え
    public int SLOT = 0;//現在スロットナンバー

    /// <summary>
    /// Initialized puts the starting character only here and leaves charaDatas empty, so on a fresh
    /// save GetMainCharaData returns null until something fills charaDatas.
    /// </summary>
    public List<CHAR.CharaData> PlayableCharacters = null;//プレイヤー操作対象　基本3体
    public List<CHAR.CharaData> charaDatas = null;//所持キャラ一覧
    public List<ItemData> itemDatas = null;//所持アイテム一覧
    public LANTAN.ELANTANABILITYID ELANTANABILITYID; //第２LBによる特殊能力解放
    /// <summary>
    /// Initialized replaces this list with the result of UtilityManager.GetSelectedQuest over the
    /// guild's solo and multi quest IDs.
    /// </summary>
    public List<QUEST.EQUESTID> eQUESTIDs = new List<QUEST.EQUESTID>();//受注している未実行のクエスト一覧
    public int itemSlot = 0;//保有可能アイテム数
    public int Rank;//現在ランク
    public int RankPoint = 0;//現在のランクポイント
    public int JEWEL = 0;//ジュエル
    public List<LacrimaData> lacrimaDatas = null;//ラクリマデータ
    public ACH.ArchiveRecordData archiverecord;
    public List<QuestEntryData> questEntryDatas = new List<QuestEntryData>();//クエスト難易度とか保存
    public List<AMULET.EAMULETID> AcquiredAmulets = null;//獲得済みのアミュレット一覧
    public int AmuletSlot = 0;//保有可能アミュレット数
    public AMULET.EAMULETID LostID;
    public GUILD.EGUILDID EGUILDADDR;
    public List<AcquiredAchieveRecod> AcquiredAchieveRecods = new List<AcquiredAchieveRecod>();//獲得した実績
    /// <summary>
    /// DPCountSet and DPCountAdd read dPoints from this object without a null check, so it must be
    /// set first; Initialized assigns a new DungeonData.
    /// </summary>
    public DungeonData currentDungeon = null;//プレイ中のダンジョンデータ
    public TempQuestData tmpQuestData = null;//プレイ中のクエスト一時データ
    public TempBattleData tmpBattleData = null;//プレイ中の戦闘一時データ

    public List<ClearQuestData> ClearQuestDatas;
    public List<DungeonData> CleraDungeonDatas = null;//攻略済みのダンジョンリスト　クリア当時の情報を含む
    public List<EntryDungeonData> EntryDungeonDatas = null;//編成済みダンジョンリスト
    public ERESUME_TYPE eRESUME_TYPE;//中どこから再開するかの判別用

    /// <summary>
    /// レリックの情報
    /// </summary>
    public List<AmuletData> currentAmulet;

    /// <summary>
    /// オプション
    /// </summary>

    public OptionData optionData = null;

    public ScreenSaveData ScreenData = null;

    public bool DungeonFlg = false;//プレイステージがダンジョンの場合true

    public bool BattleResumeFlg = false;

    public QUEST.QuestData questData = null;

    public DungeonData PreDungeonDataSolo = null;
    public DungeonData PreDungeonDataMulti = null;

    public ESCREEN CurrentScreen;

    /// <summary>
    /// Shallow copy: value fields such as Rank and JEWEL are independent, but every list and
    /// referenced object (charaDatas, currentDungeon, archiverecord and the rest) is shared, so
    /// changing a list through the copy also changes the source.
    /// </summary>
    public SaveData Clone()
    {
        SaveData saveData = (SaveData)this.MemberwiseClone();
        return saveData;
    }
    /// <summary>
    /// Sums each entry's Number rather than counting entries, so entries with Number 3 and 2 give
    /// 5; a null or empty list gives 0.
    /// </summary>
    public int GetLacrimaNum() {
        if (lacrimaDatas == null) {
            return 0;
        }
        if (lacrimaDatas.Count <= 0) {
            return 0;
        }
        int total = 0;
        foreach (LacrimaData l in lacrimaDatas) {
            total += l.Number;
        }
        return total;
    }

    /// <summary>
    /// The first element of charaDatas is treated as the main character; null when the list is null
    /// or empty.
    /// </summary>
    public CharaData GetMainCharaData() {
        if (charaDatas != null) {
            if (charaDatas.Count > 0) {
                return charaDatas[0];
            }
        }
        return null;
    }
    /// <summary>
    /// Only the upper bound is checked: seq at or past Count gives null, while callers must pass a
    /// non-negative seq and have charaDatas set.
    /// </summary>
    public CharaData GetCharaData(int seq) {
        if (charaDatas.Count > seq) {
            return charaDatas[seq];
        }
        return null;
    }
    /// <summary>
    /// Creates the list only when it is null, so running this on a loaded save keeps the entries
    /// already there, and repeat calls change nothing.
    /// </summary>
    public void InitializedExSaveData()
    {
        if(EntryDungeonDatas == null)
        {
            EntryDungeonDatas = new List<EntryDungeonData>();
        }
    }
    /// <summary>
    /// Overwrites the fields for a new game. Order matters: archiverecord and AcquiredAmulets are
    /// created before the SetAmulet loop, which writes to both.
    /// </summary>
    public void Initialized()
    {
        charaDatas = new List<CharaData>();
        archiverecord = new ACH.ArchiveRecordData();
        PlayableCharacters = new List<CharaData>();

        {
            CharaData charanew = new CharaData();
            Chara cha = GameManager.Ins.charaMaster.Charas.Find(ch => ch.ID == ECHARAID.CH_Natsu);
            PlayerData player = new PlayerData();
            player.PlayerDataInit(cha);
            player.MakeAbilityMatrix(cha);
            ABILITY.EABILITID abid = ABILITY.EABILITID.AB_NONE;
            // Walks the character's ability IDs in master order and keeps the first whose master
            // LV is 0; if none matches, abid stays AB_NONE and no ability is added below.
            foreach (var id in GameManager.Ins.charaMaster.Charas.Find(c => c.ID == player.eCHARAID).eABILITIEs) {
                ABILITY.Ability abi = GameManager.Ins.abilityMaster.ABILITIES.Find(ab => ab.ID == id);
                if (abi.LV == 0) {
                    abid = id;
                    break;
                }
            }
            if (abid != ABILITY.EABILITID.AB_NONE) {
                player.currentLacryma.AbilityIds.Add(abid);

            }

            // The new character is placed at position PT_3_1 with 0 as the last argument.
            charanew.InitPlayerStatus(player, COMDATA.EPOS.PT_3_1, 0);
            PlayableCharacters.Add(charanew);
        }

        itemDatas = new List<ItemData>();
        itemSlot = 3;//最初に所持できるアイテムは3種類
        Rank = 1;//ランク1から開始
        RankPoint = 0;
        JEWEL = 0;
        AcquiredAmulets = new List<AMULET.EAMULETID>();
        // Each starter ID goes through SetAmulet, so it is both written to the archive record and
        // appended to AcquiredAmulets.
        foreach (var id in GameManager.Ins.systemVariableMaster.initSaveData.eABILITIDs) {
            SetAmulet(id);
        }
        AmuletSlot = 2;
        ClearQuestDatas = new List<ClearQuestData>();
        questData = new QUEST.QuestData();
        currentDungeon = new DungeonData();//新規ダンジョンのデータを用意
        CleraDungeonDatas = new List<DungeonData>();
        currentAmulet = new List<AmuletData>();
        optionData = new OptionData();
        optionData.Init();
        EntryDungeonDatas = new List<EntryDungeonData>();
        CurrentScreen = ESCREEN.SAVELOAD;

        EGUILDADDR = GUILD.EGUILDID.GL_FAIRYTAIL;
        DungeonFlg = false;
        eRESUME_TYPE = ERESUME_TYPE.GUILD;
        GUILD.Guild guild = GameManager.Ins.guildMaster.Guilds.Find(gi => gi.ID == GUILD.EGUILDID.GL_FAIRYTAIL);

        // Solo quest IDs come first, then multi quest IDs; this combined list is what
        // GetSelectedQuest filters against the save from GameManager.
        List<QUEST.EQUESTID> EQUESTIDs = new List<QUEST.EQUESTID>();
        guild.SOLOQUEST.ForEach(sq => EQUESTIDs.Add(sq));
        guild.MULTIQUEST.ForEach(mq => EQUESTIDs.Add(mq));
        eQUESTIDs = UtilityManager.Ins.GetSelectedQuest(EQUESTIDs, GameManager.Ins.GetSaveData());
        ScreenData = new ScreenSaveData();
    }
    /// <summary>
    /// ダンジョン内の現在カウントを上書き
    /// </summary>
    /// <param name="eGUNGEONPOINTID"></param>
    /// <param name="count"></param>
    public void DPCountSet(DUNRANK.EGUNGEONPOINTID eGUNGEONPOINTID, int count)
    {
        // Only the first counter with a matching ID is overwritten; an ID missing from dPoints is
        // silently ignored.
        DUNRANK.DPointCountr dP = currentDungeon.dPoints.Find(dp => dp.ID == eGUNGEONPOINTID);
        if (dP != null)
        {
            dP.Num = count;
        }
    }


    public void DPCountAdd(DUNRANK.EGUNGEONPOINTID eGUNGEONPOINTID, int count = 1)
    {
        // Adds count to the first matching counter (1 by default; a negative count lowers it). A
        // missing ID changes nothing.
        DUNRANK.DPointCountr dP = currentDungeon.dPoints.Find(dp => dp.ID == eGUNGEONPOINTID);
        if (dP != null)
        {
            dP.Num += count;
        }
    }
    /// <summary>
    /// Records the magic ID in the archive, then appends the slot to the end of the lacryma's
    /// MagicList.
    /// </summary>
    public void SetMagic(MemoryLacryma memoryLacryma, MagicSlotData magicSlotData)
    {
        ACH.UpdateArchiveRecordData_in inDt = new ACH.UpdateArchiveRecordData_in();
        inDt.eCONDITION = ACH.ECONDITION.MAGIC_RECORD;
        inDt.eMAGICID = magicSlotData.EMAGICID;
        archiverecord.UpdateArchiveRecordData(inDt);
        memoryLacryma.MagicList.Add(magicSlotData);
    }
    /// <summary>
    /// Same as SetMagic, but the slot is inserted at index; List.Insert throws unless index is
    /// between 0 and MagicList.Count, and the archive has already been updated by then.
    /// </summary>
    public void SetMagicInsart(MemoryLacryma memoryLacryma,MagicSlotData magicSlotData,int index)
    {
        ACH.UpdateArchiveRecordData_in inDt = new ACH.UpdateArchiveRecordData_in();
        inDt.eCONDITION = ACH.ECONDITION.MAGIC_RECORD;
        inDt.eMAGICID = magicSlotData.EMAGICID;
        archiverecord.UpdateArchiveRecordData(inDt);
        memoryLacryma.MagicList.Insert(index, magicSlotData);
    }
    /// <summary>
    /// Only records the magic ID in the archive; the slot is not stored in any list here.
    /// </summary>
    public void SetMagicADD_CARDS(MagicSlotData magicSlotData)
    {
        ACH.UpdateArchiveRecordData_in inDt = new ACH.UpdateArchiveRecordData_in();
        inDt.eCONDITION = ACH.ECONDITION.MAGIC_RECORD;
        inDt.eMAGICID = magicSlotData.EMAGICID;
        archiverecord.UpdateArchiveRecordData(inDt);
    }
    /// <summary>
    /// Neither itemSlot nor duplicates are checked here, so the same ItemData can be appended more
    /// than once.
    /// </summary>
    public void SetItem(ItemData itemData)
    {
        ACH.UpdateArchiveRecordData_in inDt = new ACH.UpdateArchiveRecordData_in();
        inDt.eCONDITION = ACH.ECONDITION.ITEM_RECORD;
        inDt.eITEMID = itemData.eITEMID;
        archiverecord.UpdateArchiveRecordData(inDt);
        itemDatas.Add(itemData);
    }

    /// <summary>
    /// Records the amulet in the archive and appends the ID to AcquiredAmulets without checking
    /// AmuletSlot or duplicates.
    /// </summary>
    public void SetAmulet(AMULET.EAMULETID eAMULETID)
    {
        ACH.UpdateArchiveRecordData_in inDt = new ACH.UpdateArchiveRecordData_in();
        inDt.eCONDITION = ACH.ECONDITION.AMULET_RECORD;
        inDt.eAMULETID = eAMULETID;
        archiverecord.UpdateArchiveRecordData(inDt);
        AcquiredAmulets.Add(eAMULETID);
    }
    /// <summary>
    /// Unlike SetAmulet, which stores an ID in AcquiredAmulets, this stores the AmuletData object
    /// in currentAmulet after the same archive update.
    /// </summary>
    public void SetAmuletInstant(AmuletData amuletData)
    {
        ACH.UpdateArchiveRecordData_in inDt = new ACH.UpdateArchiveRecordData_in();
        inDt.eCONDITION = ACH.ECONDITION.AMULET_RECORD;
        inDt.eAMULETID = amuletData.eAMULETID;
        archiverecord.UpdateArchiveRecordData(inDt);
        currentAmulet.Add(amuletData);
    }
    /// <summary>
    /// Records the ability in the archive, then appends it to the lacryma's AbilityIds without a
    /// duplicate check.
    /// </summary>
    public void SetAbility(MemoryLacryma memoryLacryma, ABILITY.EABILITID eABILITID)
    {
        ACH.UpdateArchiveRecordData_in inDt = new ACH.UpdateArchiveRecordData_in();
        inDt.eCONDITION = ACH.ECONDITION.ABILITY_RECODE;
        inDt.eABILITID = eABILITID;
        archiverecord.UpdateArchiveRecordData(inDt);
        memoryLacryma.AbilityIds.Add(eABILITID);
    }
    /// <summary>
    /// Only updates the archive record; no enemy list in the save is changed.
    /// </summary>
    public void SetEnemyRecode(ENEMY.EENEMYID eENEMYID)
    {
        ACH.UpdateArchiveRecordData_in inDt = new ACH.UpdateArchiveRecordData_in();
        inDt.eCONDITION = ACH.ECONDITION.ENEMY_RECORD;
        inDt.eENEMYID = eENEMYID;
        archiverecord.UpdateArchiveRecordData(inDt);
    } 


    /// <summary>
    /// One entry per tutorial ID, with Read marking whether it has been seen.
    /// </summary>
    [Serializable]
    public class TutorialState
    {
        public TUT.TUTORIALID ID;
        public bool Read = false;
    }
    public List<TutorialState> tutorials = new List<TutorialState>();
    public List<UNIQUE.EUNIQUITEMID> uniqueItems = new List<UNIQUE.EUNIQUITEMID>();//獲得しているユニークアイテムリスト
    /// <summary>
    /// Every ID parameter defaults to its NONE value, so callers pass only the ones that apply to
    /// eINFO_TYPE; each call appends a new entry.
    /// </summary>
    public void AddInfomation(INFO.EINFO_TYPE eINFO_TYPE, CHAR.ECHARAID eCHARAID = CHAR.ECHARAID.CH_None , AMULET.EAMULETID eAMULETID = AMULET.EAMULETID.AM_NONE, QUEST.EQUESTID eQUESTID = QUEST.EQUESTID.QS_NONE, GUILD.EGUILDID eGUILDID = GUILD.EGUILDID.GL_NONE, MAGIC.EMAGICID eMAGICID = MAGIC.EMAGICID.NONE, INFO.EINFO_IN_TYPE eINFO_IN_TYPE = INFO.EINFO_IN_TYPE.NONE)
    {
        INFO.InfomationData data = new INFO.InfomationData();
        data.eINFO = eINFO_TYPE;
        data.eCHARAID = eCHARAID;
        data.aMULETID = eAMULETID;
        data.qUESTID = eQUESTID;
        data.eGUILDID = eGUILDID;
        data.eMAGICID = eMAGICID;
        data.eINFO_IN_TYPE = eINFO_IN_TYPE;
        infomationDatas.Add(data);
    }
}
/// <summary>
/// Achievement entry: which achievement, the level reached and a character ID.
/// </summary>
[System.Serializable]
public class AcquiredAchieveRecod {
    public ACH.EACHIEVE eACHIEVE;
    public int ACHIVE_LEVEL;
    public CHAR.ECHARAID ECHARAID;
}


/// <summary>
/// Cut-scene resume state: the current cut ID, its manager input, cut IDs to resume and a battle
/// cut counter starting at 0.
/// </summary>
[System.Serializable]
public class CutScrreenSave{
    public CUT.ECUTID eCUTID;
    public CutSceneManager_in cutSceneManager_In;
    public List<CUT.ECUTID> ResumeCutIDs = new List<CUT.ECUTID>();
    public int BattleCutCount = 0;
}

public class ReleasFeature
{
    public bool DifficultyFlg = false;
}
/// <summary>
/// Per-amulet runtime state kept in currentAmulet; AmuletObject refers to a scene object.
/// </summary>
[Serializable]
public class AmuletData
{
    public int Slot;//指定のスロットにあると表示する
    public AMULET.EAMULETID eAMULETID;
    public GameObject AmuletObject;
    public bool EnableFlg = false;
    public int EnableTurn;
    public bool LostFlg = false;
}

/// <summary>
/// One dungeon entry: character, chosen books, amulet IDs, quest and difficulty.
/// </summary>
[Serializable]
public class EntryDungeonData
{
    public CHAR.ECHARAID eCHARAID;
    public List<BookSelectData> bookSelectDatas = new List<BookSelectData>();
    public List<AMULET.EAMULETID> eAMULETIDs = new List<AMULET.EAMULETID>();
    public QUEST.EQUESTID qUESTID;
    public DIFF.EDEFFID eDEFFID;
}
[Serializable]
public class BookSelectData
{
    public CHAR.ECHARAID eCHARAID;
    /// <summary>
    /// Stays -1 unless a book UID is assigned.
    /// </summary>
    public int BookUID = -1;
}
public class ScreenAmuletSelected
{
    public bool SelectedFilter = false;
}

/// <summary>
/// A single shop entry combining prices and flags from BaseShopData with the item, lacrima, magic
/// slot, character or amulet it sells.
/// </summary>
public class SaleData : BaseShopData
{
    public ESHOPLIST TYPE;
    public int ID;
    public bool LackMoneyFlg = false;
    public bool SaleFlg = false;
    public ShopData shopData;
    public Sprite Icon;

    public Item Item;
    public Lacrima Lacrima;
    public MagicSlotData magicSlotData;
    public CHAR.ECHARAID eCHARAID;

    public AMULET.Amulet Amulet;
    public GameObject Obj;
    /// <summary>
    /// Shallow copy: Item, Lacrima, magicSlotData, Amulet, Icon, Obj and shopData are shared with
    /// the source entry.
    /// </summary>
    new public SaleData Clone()
    {
        SaleData saleData = (SaleData)this.MemberwiseClone();
        return saleData;
    }
}
public class ItemShopData : BaseShopData
{
    public EITEMID ID;
}
public class LacrimaShopData : BaseShopData
{
    public LA.ELACRIMAID ID;
}
public class AmuletShopData : BaseShopData
{
    public AMULET.EAMULETID ID;
}
public class MagicShopData : BaseShopData
{
    public MAGIC.EMAGICID ID;
}
public class BaseShopData
{
    public int ORG_BUYC;
    public int BUYC;
    public int SHOPPOS;
    public bool SOLDOUT;
    public int Num;
    public string name;
    public string Description;
    public string Effect_Sub;
    public bool SALE;
}
/// <summary>
/// One weighted choice of shop list type, with a probability and a count.
/// </summary>
public class ShopListChoice
{

    public ESHOPLIST eSHOPLIST;
    public float Prob;
    public int Num;

}

[Serializable]
public partial class TempBattleData
{
    /// <summary>
    /// Filled during battle; RecoverItem reads only the entries whose type is ITEM.
    /// </summary>
    public List<StealClass> StealDatas = new List<StealClass>();
    public List<TakeAwayData> takeAwayDatas = new List<TakeAwayData>();//通常攻撃以外で連れ去り状態になった敵のリスト
    public List<OrderList> LiveOrderSEQs = new List<OrderList>();//戦闘開始時のパーティーと敵の並び順を保持する,取得は生きてる順番で取得
    public List<CoSEQ> TOTALSEQs = new List<CoSEQ>();
    public COMDATA.ECHARATYPE CurrentTarget = COMDATA.ECHARATYPE.ENEMY; //最初に選択するタイプ
    public BattleManager_In battleManager_In = null;
    public int WaveAll = 0;//敵の総ウエーブ数
    public int WaveCount = 0;//カレントの敵ウエーブ
    public int TurnCount = 0;//現在ターン
    public int ActionSEQ = 0;//どこまで行動したか
    public int TotalEnemyCount = 0;//全ての敵キャラ数
    public int EnemyCount = 0;//カレントの敵数
    public int PartyCount = 0;//パーティの数
    public int AllCharCount = 0;//戦闘に出ている全てのキャラクターの数
    public int TurnEndCharCount = 0;
    public int CosCount = 0;
    public int CurrentTargetSEQ;//カレントのかけられる対象
    public int CTPartySEQ;//カレントのかけられる対象
    public int CTEnemySEQ;//カレントのかけられる対象
    public bool RestartFLG = false;
    public int ReloadCount = 0;
    public List<EnemyDataGroup> EnemyDatas = new List<EnemyDataGroup>();
    public List<ECHARAID> eRELOADs = new List<ECHARAID>();
    public MagicChainCounter magicChainCounter = new MagicChainCounter();
    public List<BurstSkillData> BurstSkillDatas = new List<BurstSkillData>();
    public ResumeCommand resumeCommand = new ResumeCommand();
    /// <summary>
    /// Appends each stolen ITEM entry's ItemData straight to the current save's itemDatas,
    /// bypassing SetItem, so no archive update happens. StealDatas is not cleared, so a second call
    /// adds the same items again.
    /// </summary>
    public void RecoverItem() {
        SaveData saveData = GameManager.Ins.GetSaveData();
        foreach(var data in StealDatas) {
            if(data.eSTEAL_TYPE == ESTEAL_TYPE.ITEM) {
                Debug.Log("アイテムの復帰" + data.itemData.eITEMID.ToString());
                saveData.itemDatas.Add(data.itemData);
            }
        }
    }
    /// <summary>
    /// Ends the take-away state on each listed character. At the first entry with no object it
    /// stops the loop, leaving earlier entries already processed, and falls back to the HP check
    /// below.
    /// </summary>
    public void RecoverTakeAway() {
        SaveData saveData = GameManager.Ins.GetSaveData();
        bool fail = false;
        foreach (var data in takeAwayDatas) {
            if (data.TakaAway_BCHARA == null) {
                Debug.Log("リジューム時、連れ去り復帰のオブジェクト無し");
                fail = true;
                break;
            }
            GetBattleActionManager(data.TakaAway_BCHARA).StopTakeAwasy(data.TakaAway_BCHARA);
        }
        if (fail) {
            foreach (var chara in BattleManager.Ins.BCHARs) {
                // A character with HP above zero that is still flagged dead is read as taken away,
                // so its death flag is cleared; characters at 0 HP stay dead.
                if (GetBattleActionManager(chara).charaData.currentHp != 0 && GetBattleActionManager(chara).charaData.DeathFlg) {
                    Debug.Log("リジューム時、HP0じゃないのにDeathのキャラは連れ去り状態として判断");
                    GetBattleActionManager(chara).charaData.DeathFlg = false;
                }
            }
        }
    }
    /// <summary>
    /// Shallow copy: StealDatas, EnemyDatas, battleManager_In and the other lists and objects are
    /// shared with the source.
    /// </summary>
    public TempBattleData Clone()
    {
        TempBattleData tempBattleData = (TempBattleData)this.MemberwiseClone();
        return tempBattleData;
    }
    /// <summary>
    /// GetComponent returns null when the object has no BattleActionManager.
    /// </summary>
    AM.BattleActionManager GetBattleActionManager(GameObject obj) {
        return obj.GetComponent<AM.BattleActionManager>();
    }
    /// <summary>
    /// Linear search of BattleManager.Ins.BCHARs returning the first manager whose player character
    /// ID matches, or null when none does.
    /// </summary>
    AM.BattleActionManager GetBattleActionManager_s(CHAR.ECHARAID id) {
        foreach(var obj in BattleManager.Ins.BCHARs) {
            if (obj.GetComponent<AM.BattleActionManager>().charaData.PlayerData.eCHARAID == id) {
                return obj.GetComponent<AM.BattleActionManager>();
            }
        }
        return null;
    }

}

public class ResumeCommand {
    public int SEQ = 0;
    public List<SelectMagic> selectMagics = new List<SelectMagic>();
}
/// <summary>
/// Pairs the enemy's battle object with the character object it carried off; RecoverTakeAway uses
/// TakaAway_BCHARA.
/// </summary>
public class TakeAwayData {
    public GameObject ENEMY_BCHARA;
    public GameObject TakaAway_BCHARA;
}
/// <summary>
/// eSTEAL_TYPE selects which of the data fields matters; RecoverItem handles only the ITEM case.
/// </summary>
public class StealClass {
    public ESTEAL_TYPE eSTEAL_TYPE;
    public ItemData itemData;
    public MagicSlotData MagicSlotData;
    public CharaData EnemyData;
}
[Serializable]
public class BurstSkillData {
    public CHAR.ECHARAID cHARAID;
    public int CoolTime;
}
/// <summary>
/// Per-quest resume data: random seed and draw count for replaying variable events, difficulty,
/// clear time and result values, plus map, floor and lost-amulet state.
/// </summary>
[Serializable]
public class TempQuestData
{
    public int RandomSeed;//使用済みかどうかで、可変イベントをリジュームするかどうか判断する
    public int RandomCount; //再開前に読み込んでいた数、go toで飛んだ回数などを調べて、乱数カウントまで進める
    public DIFF.Difficulty Difficulty; //保存時のダンジョン難易度
    public DIFF.EDEFFID eDEFFID;//難易度取得
    public System.DateTime ClearTime;//ディクショナリ,いつクリアしたか記録、ＤＡＴＡ書き換えはしない
    public float ClearTimeFloat; 
    public int ResultPoint;
    public List<ABILITY.EABILITID> NewAbiliids = new List<ABILITY.EABILITID>();
    public float PlayStartTime;//プレイ開始時間、保存時にプレイ時間を追加し、表示用のプレイ時間を再計算するのに必要
    public List<CHAR.ECHARAID> MUGEN_CHARA_LISTs = new List<ECHARAID>();

    public int LoopNum = 0;

    public MAPDATA.MAPID CHANGE_MAPID = MAPDATA.MAPID.NONE;
    public DS.E_DUNGEON_FLOOR_TYPE FLOOR_TYPE;
    /// <summary>
    /// Stays null after Initialize, which creates only TEMP_CLEAR_CUTIDs.
    /// </summary>
    public List<AMULET.EAMULETID> AlreadyDrawnLostAmulets = null;
    public AMULET.EAMULETID EquipmentLostAmulet;
    public List<CUT.ECUTID> TEMP_CLEAR_CUTIDs = null;
    /// <summary>
    /// Shallow copy: Difficulty and every list are shared with the source.
    /// </summary>
    new public TempQuestData Clone()
    {
        TempQuestData tempQuestData = (TempQuestData)this.MemberwiseClone();
        return tempQuestData;
    }
    /// <summary>
    /// Replaces TEMP_CLEAR_CUTIDs with a new empty list, dropping any cut IDs already recorded
    /// there.
    /// </summary>
    public void Initialize()
    {
        TEMP_CLEAR_CUTIDs = new List<CUT.ECUTID>();
    }
}
