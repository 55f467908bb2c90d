using System.Collections.Generic;
using System.IO;
using CALBETEC;
using CHAR;
using COMDATA;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class SaveLoadTest : SceneTest
{
    // The main scene after the title has started, with its language manager and the masters a new
    // game reads: the starting character and the first guild (the art is not needed).
    static GameManager Boot()
    {
        var game = MainScene.Build();
        var charas = MainScene.Asset<CharaMaster>();
        charas.Charas.Add(new Chara
        {
            ID = ECHARAID.CH_Natsu, HP = 40, MP = 5,
            eABILITIEs = new List<ABILITY.EABILITID>(), MAGIC_LIST = new List<MAGIC.EMAGICID>(), EAMULETIDs = new List<AMULET.EAMULETID>(),
        });
        var guilds = MainScene.Asset<GUILD.GuildMaster>();
        guilds.Guilds.Add(new GUILD.Guild { ID = GUILD.EGUILDID.GL_FAIRYTAIL });
        game.charaMaster = charas;
        game.guildMaster = guilds;
        game.abilityMaster = MainScene.Asset<ABILITY.AbilityMaster>();
        game.achieveMaster = MainScene.Asset<ACH.AchieveMaster>();
        FrameLoop.Run(60);
        return game;
    }

    // The game closed and started again on the same save folder.
    static GameManager Restart()
    {
        FrameLoop.Reset();
        return Boot();
    }

    static string SlotFile(int slot) => Path.Combine(Application.persistentDataPath, "CALBETEC" + slot + ".es3");

    [Fact]
    public void AGameSavedInASlotLoadsBackInTheNextSession()
    {
        var game = Boot();
        game.NewGame(2);
        var save = game.GetSaveData();
        save.JEWEL = 120;
        save.AcquiredAmulets.Add(AMULET.EAMULETID.AM_046);
        save.eRESUME_TYPE = ERESUME_TYPE.DUNGEON;
        save.optionData.BgmVolume = 0.25f;
        save.optionData.illust = OptionData.IllustType.Original;
        game.AutoSave();

        game = Restart();
        Assert.True(game.Load(2));
        var loaded = game.GetSaveData();

        Assert.Null(FrameLoop.LastException);
        Assert.NotSame(save, loaded);
        Assert.Equal(2, loaded.SLOT);
        Assert.Equal(120, loaded.JEWEL);
        Assert.Equal(new[] { AMULET.EAMULETID.AM_046 }, loaded.AcquiredAmulets);
        Assert.Equal(ERESUME_TYPE.DUNGEON, loaded.eRESUME_TYPE);
        Assert.Equal(GUILD.EGUILDID.GL_FAIRYTAIL, loaded.EGUILDADDR);
        Assert.Equal(0.25f, loaded.optionData.BgmVolume);
        Assert.Equal(OptionData.IllustType.Original, loaded.optionData.illust);
        Assert.Equal(ECHARAID.CH_Natsu, Assert.Single(loaded.PlayableCharacters).PlayerData.eCHARAID);
        Assert.Equal(40, loaded.PlayableCharacters[0].PlayerData.currentLacryma.Hp);
    }

    [Fact]
    public void OptionsAndLanguageAreKeptForTheNextStart()
    {
        Boot();
        var system = SystemSaveDataManager.Ins;
        // No system file yet: fresh data with OptionData's own defaults, and nothing written.
        Assert.Equal(new OptionData().SeVolume, system.optionData.SeVolume);
        Assert.Equal(-1, system.systemData.lastSavedSlot);
        Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "CALBETEC.es3")));

        system.optionData.SeVolume = 0.1f;
        system.optionData.fps = 30;
        LocalizationManager.Ins.SetOnlyCurrentLang(ELANG.FRENCH);
        system.SaveSystemData();

        var game = Restart();
        Assert.Null(FrameLoop.LastException);
        Assert.Equal(0.1f, SystemSaveDataManager.Ins.optionData.SeVolume);
        Assert.Equal(30, SystemSaveDataManager.Ins.optionData.fps);
        Assert.Equal(ELANG.FRENCH, game.LANG);
    }

    [Fact]
    public void RestoringDefaultOptionsTakesTheMasterValuesAndAppliesTheVolumes()
    {
        Boot();
        var system = SystemSaveDataManager.Ins;
        var master = MainScene.Asset<OptionDataObject>();
        master.optionSaveData.BgmVolume = 0.8f;
        master.optionSaveData.fps = 120;
        MainScene.Set(system, "_defaultOptionData", master);
        system.optionData.BgmVolume = 0.1f;

        system.RestoreDefaultOptionSetting();

        Assert.Equal(0.8f, system.optionData.BgmVolume);
        Assert.Equal(120, system.optionData.fps);
        // The music's source is the first one the audio manager makes.
        Assert.Equal(0.8f, AudioManager.Ins.GetComponent<AudioSource>().volume);
    }

    // No file for the slot: the slot starts a new game and Load succeeds.
    [Fact]
    public void AnEmptySlotLoadsAsANewGameInThatSlot()
    {
        var game = Boot();

        Assert.True(game.Load(3));

        Assert.Equal(3, game.GetSaveData().SLOT);
        Assert.Equal(1, game.GetSaveData().Rank);
        Assert.Equal(ECHARAID.CH_Natsu, game.GetSaveData().PlayableCharacters[0].PlayerData.eCHARAID);
    }

    [Fact]
    public void AnUnreadableSaveFileFailsTheLoad()
    {
        var game = Boot();
        File.WriteAllText(SlotFile(1), "{ \"1\": { \"SLOT\": 1, \"JEWEL\": ");

        Assert.False(game.Load(1));
    }

    // A file of another version: a key this version does not know is passed over, and a key it
    // lacks leaves the field as a new SaveData has it.
    [Fact]
    public void ASaveOfAnotherVersionLoadsTheFieldsItShares()
    {
        var game = Boot();
        game.NewGame(1);
        game.GetSaveData().JEWEL = 7;
        game.GetSaveData().RankPoint = 30;
        game.Save(1);
        var file = JObject.Parse(File.ReadAllText(SlotFile(1)));
        var slot = (JObject)file["1"];
        slot.Remove("RankPoint");
        slot.AddFirst(new JProperty("OldGauge", new JObject { ["Max"] = 3, ["Parts"] = new JArray(1, 2) }));
        File.WriteAllText(SlotFile(1), file.ToString());

        game = Restart();
        Assert.True(game.Load(1));

        Assert.Equal(7, game.GetSaveData().JEWEL);
        Assert.Equal(0, game.GetSaveData().RankPoint);
        Assert.Equal(1, game.GetSaveData().Rank);
    }

    // The console loader (SaveDataManager) answers only once it is initialised, and with nothing
    // stored gives fresh system data with options.
    [Fact]
    public void TheSaveDataManagerLoaderWaitsForInitialiseAndFallsBackToFreshData()
    {
        var game = Boot();
        var load = game.SystemDataLoad_switch();
        FrameLoop.Run(5);
        Assert.False(load.GetAwaiter().IsCompleted);

        Common.SaveDataManagement.SaveDataManager.Ins.Initialize();
        FrameLoop.Run(5);

        Assert.True(load.GetAwaiter().IsCompleted);
        var data = load.GetAwaiter().GetResult();
        Assert.NotNull(data.optionData);
        Assert.Same(data, game.GetSystemSaveData());
    }
}
