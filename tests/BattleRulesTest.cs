using System;
using System.Collections.Generic;
using System.Linq;
using AM;
using BU;
using CHAR;
using COMDATA;
using CUT;
using MAGIC;
using UnityEngine;
using Xunit;
using VT = BU.EVALUTYPE_BUFFDEBUFF;

// The battle's rules as the battle runs them: power, buffs and their turns, damage over time, death.
// The main scene's battle prefab and its fighter prefab, not opened.
public class BattleRulesTest : SceneTest
{
    GameManager _game;
    BattleManager _battle;

    // The game with empty masters and a new game's save in a dungeon; buff masters as the caller lists them.
    GameManager Game(params BuffDebuff[] buffs)
    {
        _game = MainScene.Build();
        _game.magicMaster = MainScene.Asset<MagicMaster>();
        _game.buffDebuffMaster = MainScene.Asset<BuffDebuffMaster>();
        _game.buffDebuffMaster.BuffDebuffs.AddRange(buffs);
        _game.NewGame(1);
        _game.GetSaveData().currentDungeon = new DungeonData();
        return _game;
    }

    static BuffDebuff Master(EBUFFDEBUFFID id, EVALUTYPE_BUFFDEBUFF type, EBUFFCATEGORY category, int turn, float value) =>
        new BuffDebuff { ID = id, vALUTYPE = type, CATEGORY = category, TURN = turn, VALUE = value, ENDTYPE = EENDTYPE.TURNEND, battleGimmick = new GIMMICK.BattleGimmickCondition() };

    static BUFFDEBUFF Entry(EVALUTYPE_BUFFDEBUFF type, EBUFFCATEGORY category, float value, int turn = 3, EBUFFDEBUFFID id = EBUFFDEBUFFID.BD_NONE) =>
        new BUFFDEBUFF { ID = id, vALUTYPE = type, CATEGORY = category, Value = value, TURN = turn, ENDTYPE = EENDTYPE.TURNEND };

    static CharaData Chara(ECHARATYPE type, int seq, int hp, params BUFFDEBUFF[] buffs) =>
        new CharaData { eCHARATYPE = type, SEQ = seq, Hp = hp, currentHp = hp, Atk = 100, BuffDEBuffs = buffs.ToList() };

    static Magic Spell(int hits, params int[] powers) =>
        new Magic { TOTALHIT = hits, MAGLISTs = powers.ToList(), STATUSCOMMITs = new List<STATUSCOMMIT>(), MAGICKINDs = new List<MagicSubKindData>() };

    // A placeholder battle: the main scene's battle screen (with the number prefabs the pop-ups use), not opened, with
    // the party and one living enemy.
    BattleActionManager[] Battle(params CharaData[] party)
    {
        _battle = UnityEngine.Object.Instantiate(AssetRegistry.Get<GameObject>("Assets/Resource/Prefab/ScreenBattle.prefab")).GetComponent<BattleManager>();
        _battle.TempBattleData = new TempBattleData();
        _battle.TempBattleData.EnemyDatas.Add(new EnemyDataGroup { charaData = Chara(ECHARATYPE.ENEMY, 0, 100), BCHARENEMY = UnityEngine.Object.Instantiate(Bchar()) });
        MainScene.Set(_battle, "_playerDatas", party.ToList());
        var fighters = party.Select(Fighter).ToArray();
        _battle.UPDLiveSEQ();
        return fighters;
    }

    // The battle's fighter prefab.
    GameObject Bchar() => ScenePrefabs.Part(_battle, "BcharPrefab");

    // A fighter on the battle, made from the battle's fighter prefab as BattleManager makes them, and listed on its side.
    BattleActionManager Fighter(CharaData chara)
    {
        var go = UnityEngine.Object.Instantiate(Bchar(), _battle.transform);
        var fighter = go.GetComponent<BattleActionManager>();
        fighter.Init(DateTime.Now, _game, chara, null);
        (chara.eCHARATYPE == ECHARATYPE.PLAYER ? _battle.BCHARs : _battle.BCHARENEMYs).Add(go);
        return fighter;
    }

    [Fact]
    public void BattlePowerAddsTheBuffedStatAndSplitsOverTheHits()
    {
        // Atk 100 with +30 and -10 is 120; half of it and the powers 10 and 6 make 76.
        var caster = Chara(ECHARATYPE.ENEMY, 0, 50, Entry(VT.ATK, EBUFFCATEGORY.BUFF, 30), Entry(VT.ATK, EBUFFCATEGORY.DEBUFF, 10));
        var magic = Spell(3, 10, 6);
        magic.STATUSCOMMITs.Add(new STATUSCOMMIT { STATUS = ESPSTATUS.ATK, PER = 0.5f });
        var data = new CalcDamageData { charaData = caster, magicdata = magic };

        Assert.Equal(76, UtilityManager.Ins.CalcPowerBattle(data));
        Assert.Equal(new[] { 25, 25, 26 }, new[] { 1, 2, 3 }.Select(hit => UtilityManager.Ins.CalcPowerBattle(data, hit)));
    }

    [Fact]
    public void PoisonTicksHpDownAndKillsAtZero()
    {
        Game(Master(EBUFFDEBUFFID.BD_POISON, VT.DAMAGE_OVER_TIME, EBUFFCATEGORY.DEBUFF, 9, 5));
        var poisoned = Chara(ECHARATYPE.PLAYER, 0, 12, Entry(VT.DAMAGE_OVER_TIME, EBUFFCATEGORY.DEBUFF, 5, 9, EBUFFDEBUFFID.BD_POISON));
        var fighter = Battle(poisoned, Chara(ECHARATYPE.PLAYER, 1, 30))[0];

        fighter.CheckStatusEffectDamage(self: true);
        fighter.CheckStatusEffectDamage(self: true);
        Assert.Equal(2, poisoned.currentHp);
        Assert.False(poisoned.DeathFlg);

        fighter.CheckStatusEffectDamage(self: true);
        FrameLoop.Run(60);

        Assert.Equal(0, poisoned.currentHp);
        Assert.True(poisoned.DeathFlg);
        Assert.Empty(poisoned.BuffDEBuffs);
        Assert.Equal(new[] { 1 }, _battle.LivePartySEQs.Select(t => t.SEQ));
        Assert.Null(FrameLoop.LastException);
    }

    [Fact]
    public void BuffLastsItsTurnsThenExpires()
    {
        Game(Master(EBUFFDEBUFFID.BD_ATTACK_S, VT.ATK, EBUFFCATEGORY.BUFF, 2, 3));
        var chara = Chara(ECHARATYPE.PLAYER, 0, 50);
        var fighter = Battle(chara)[0];

        // The master's 2 turns and 1 more from the caller.
        fighter.SetBuffDebuff(new BuffDebuffIndividualData { EBUFFDEBUFFID = EBUFFDEBUFFID.BD_ATTACK_S }, fighter.gameObject, turn: 1);
        var remaining = new List<int>();
        for (int turn = 0; turn < 3; turn++)
        {
            Assert.Equal(3, UtilityManager.Ins.CalcBuffDebuff(chara, VT.ATK));
            fighter.ProgressBuffDebuff(EENDTYPE.TURNEND);
            remaining.Add(chara.BuffDEBuffs.Count);
        }
        FrameLoop.Run(30);

        Assert.Equal(new[] { 1, 1, 0 }, remaining);
        Assert.Equal(0, UtilityManager.Ins.CalcBuffDebuff(chara, VT.ATK));
        Assert.Null(FrameLoop.LastException);
    }

    // A second cast of a buff the target holds (turn 1, value 7): stacks, is skipped, or renews the turns only.
    [Theory]
    [InlineData(false, false, 2, 1)]
    [InlineData(true, false, 1, 1)]
    [InlineData(false, true, 1, 4)]
    public void RecastBuffStacksOrIsSkippedOrRenewsItsTurns(bool noDuplication, bool renewTurns, int entries, int firstTurn)
    {
        var master = Master(EBUFFDEBUFFID.BD_ATTACK_S, VT.ATK, EBUFFCATEGORY.BUFF, 3, 5);
        master.NODUPLICATIONFLG = noDuplication;
        master.NO_DUPLICATION_TURNUPDATE = renewTurns;
        Game(master);
        var chara = Chara(ECHARATYPE.PLAYER, 0, 50, Entry(VT.ATK, EBUFFCATEGORY.BUFF, 7, 1, EBUFFDEBUFFID.BD_ATTACK_S));
        var fighter = Battle(chara)[0];

        fighter.SetBuffDebuff(new BuffDebuffIndividualData { EBUFFDEBUFFID = EBUFFDEBUFFID.BD_ATTACK_S }, fighter.gameObject, turn: 1);

        Assert.Equal(entries, chara.BuffDEBuffs.Count);
        Assert.Equal(firstTurn, chara.BuffDEBuffs[0].TURN);
        Assert.Equal(7, chara.BuffDEBuffs[0].Value);
    }

    // Buffs add, debuffs subtract, other types are left out, and the net is kept within -100..100.
    [Theory]
    [InlineData(new[] { 80f, 50f }, new float[0], 100)]
    [InlineData(new float[0], new[] { 150f }, -100)]
    [InlineData(new[] { 20f }, new[] { 5.6f }, 14)]
    public void BuffsAndDebuffsNetWithinAHundred(float[] buffs, float[] debuffs, int expected)
    {
        var chara = Chara(ECHARATYPE.ENEMY, 0, 50, Entry(VT.DEF, EBUFFCATEGORY.BUFF, 60));
        chara.BuffDEBuffs.AddRange(buffs.Select(v => Entry(VT.ATK, EBUFFCATEGORY.BUFF, v)));
        chara.BuffDEBuffs.AddRange(debuffs.Select(v => Entry(VT.ATK, EBUFFCATEGORY.DEBUFF, v)));

        Assert.Equal(expected, UtilityManager.Ins.CalcBuffDebuff(chara, VT.ATK));
    }

    // The target's guards on a power of 40: block caps at 1 (by element, or not against anti-metal),
    // levitation lowers it (not below 0) unless the magic is anti-air, a damage rate counts once.
    [Theory]
    [InlineData(VT.MAX_BLOCK, 0f, EELEMENT.NONE, EMAGIC_SUB_KIND.BUFF, 1)]
    [InlineData(VT.MAX_BLOCK, 0f, EELEMENT.NONE, EMAGIC_SUB_KIND.ANTIMETAL, 40)]
    [InlineData(VT.MAX_BLOCK_ELEMENT, 0f, EELEMENT.WATER, EMAGIC_SUB_KIND.BUFF, 1)]
    [InlineData(VT.MAX_BLOCK_ELEMENT, 0f, EELEMENT.NONE, EMAGIC_SUB_KIND.BUFF, 40)]
    [InlineData(VT.MAX_BLOCK_NORMAL, 0f, EELEMENT.NONE, EMAGIC_SUB_KIND.BUFF, 1)]
    [InlineData(VT.MAX_BLOCK_NORMAL, 0f, EELEMENT.WATER, EMAGIC_SUB_KIND.BUFF, 40)]
    [InlineData(VT.LEVITATION, 15f, EELEMENT.NONE, EMAGIC_SUB_KIND.BUFF, 25)]
    [InlineData(VT.LEVITATION, 90f, EELEMENT.NONE, EMAGIC_SUB_KIND.BUFF, 0)]
    [InlineData(VT.LEVITATION, 15f, EELEMENT.NONE, EMAGIC_SUB_KIND.ANTIAIR, 44)]
    [InlineData(VT.DAMAGE_RATE, 25f, EELEMENT.NONE, EMAGIC_SUB_KIND.BUFF, 60)]
    public void TargetGuardsShapeTheDamage(EVALUTYPE_BUFFDEBUFF guard, float value, EELEMENT element, EMAGIC_SUB_KIND sub, int expected)
    {
        var target = Chara(ECHARATYPE.PLAYER, 0, 100, Entry(guard, EBUFFCATEGORY.BUFF, value));
        if (guard == VT.DAMAGE_RATE) target.BuffDEBuffs.Add(Entry(guard, EBUFFCATEGORY.BUFF, value));
        var magic = Spell(1, 40);
        magic.ELEMENT = element;
        magic.MAGICKINDs.Add(new MagicSubKindData { eMAGIC_SUB_KIND = sub });
        var data = new CalcDamageData { charaData = Chara(ECHARATYPE.ENEMY, 0, 50), magicdata = magic, TargetCharaData = target };

        Assert.Equal(expected, UtilityManager.Ins.CalcPowerBattle(data));
    }

    // An undead enemy at 0 HP rises with 20-30% of its HP (70-80% with a grimoire heart), and loses both.
    [Theory]
    [InlineData(false, 200, 300)]
    [InlineData(true, 700, 800)]
    public void UndeadEnemyRevivesOnceWithPartOfItsHp(bool grimoire, int low, int high)
    {
        Game();
        var enemy = Chara(ECHARATYPE.ENEMY, 0, 1000, Entry(VT.UNDEAD, EBUFFCATEGORY.BUFF, 0));
        if (grimoire) enemy.BuffDEBuffs.Add(Entry(VT.GRIMOREHEART, EBUFFCATEGORY.BUFF, 0));
        Battle(Chara(ECHARATYPE.PLAYER, 0, 30));
        var fighter = Fighter(enemy);
        enemy.currentHp = 0;
        CALBETECRandom.SetSeed(3);

        fighter.DoDeath();
        FrameLoop.Run(30);

        Assert.False(enemy.DeathFlg);
        Assert.InRange(enemy.currentHp, low, high);
        Assert.Empty(enemy.BuffDEBuffs);
        Assert.Null(FrameLoop.LastException);
    }

    // Seeded draws as Unity's Random.Range: max left out, reversed bounds give (max, min], equal give min;
    // a reseed that replays the counted draws goes on with the same numbers.
    [Theory]
    [InlineData(0, 3, 0, 2)]
    [InlineData(5, 2, 3, 5)]
    [InlineData(4, 4, 4, 4)]
    public void SeededRangesStayInBoundsAndReplay(int min, int max, int lowest, int highest)
    {
        CALBETECRandom.SetSeed(7);
        var draws = Enumerable.Range(0, 200).Select(_ => CALBETECRandom.Range(min, max)).ToList();
        Assert.All(draws, d => Assert.InRange(d, lowest, highest));
        Assert.Equal(highest - lowest + 1, draws.Distinct().Count());

        CALBETECRandom.SetSeed(7);
        CALBETECRandom.ReproduceRandom(150);
        Assert.Equal(150, CALBETECRandom.GetRandomGenerationCount());
        Assert.Equal(draws.Skip(150), Enumerable.Range(0, 50).Select(_ => CALBETECRandom.Range(min, max)));
    }

    // A list of cuts is cleared only when each of them is; an empty list is.
    [Theory]
    [InlineData(new ECUTID[0], true)]
    [InlineData(new[] { ECUTID.BORNFIRE }, true)]
    [InlineData(new[] { ECUTID.BORNFIRE, ECUTID.CHAPTER_1_1_FM }, false)]
    public void CutListIsClearedWhenEveryCutIs(ECUTID[] cuts, bool cleared)
    {
        Game().GetSaveData().archiverecord.eCLREARCUTIDs.Add(ECUTID.BORNFIRE);

        Assert.Equal(cleared, UtilityManager.Ins.IsCLEARCUT(cuts.ToList()));
    }

    // The MP-cost bonus of a trait: the row of its trait and cost (Turn for the turn traits, Value
    // otherwise); damage-rate rows only when asked for by that value type.
    [Theory]
    [InlineData(ESINGULAR.BUFF_TURN, 2, VT.NONE, 1)]
    [InlineData(ESINGULAR.BUFF_TURN, 3, VT.NONE, 0)]
    [InlineData(ESINGULAR.BUFF_VALUE, 2, VT.NONE, 4)]
    [InlineData(ESINGULAR.DEBUFF_VALUE, 2, VT.NONE, 0)]
    [InlineData(ESINGULAR.DEBUFF_VALUE, 2, VT.DAMAGE_RATE, 10)]
    public void TraitCostBonusComesFromItsRow(ESINGULAR trait, int mp, EVALUTYPE_BUFFDEBUFF type, int expected)
    {
        Game(Master(EBUFFDEBUFFID.BD_ATTACK_S, VT.ATK, EBUFFCATEGORY.BUFF, 1, 1),
             Master(EBUFFDEBUFFID.BD_PROVOK_S, VT.DAMAGE_RATE, EBUFFCATEGORY.DEBUFF, 1, 1));
        _game.magicMaster.MAG_SINGULARG_BUFFsC.AddRange(new[]
        {
            new MagicMaster.SingularBuffCOST { MP = 2, eSINGULAR = ESINGULAR.BUFF_TURN, eBUFFDEBUFFID = EBUFFDEBUFFID.BD_ATTACK_S, Turn = 1 },
            new MagicMaster.SingularBuffCOST { MP = 2, eSINGULAR = ESINGULAR.BUFF_VALUE, eBUFFDEBUFFID = EBUFFDEBUFFID.BD_ATTACK_S, Value = 4 },
            new MagicMaster.SingularBuffCOST { MP = 2, eSINGULAR = ESINGULAR.DEBUFF_VALUE, eBUFFDEBUFFID = EBUFFDEBUFFID.BD_PROVOK_S, Value = 10 },
        });

        Assert.Equal(expected, UtilityManager.Ins.CalcCostSingular(trait, mp, type));
    }
}
