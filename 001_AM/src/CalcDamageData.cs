using System.Collections.Generic;

/// <summary>
/// Everything a power or damage calculation reads: the magic, who casts it on whom, the slot's
/// extra value and effects, and the state of the current selection and battle.
/// </summary>
public class CalcDamageData
{
    public MAGIC.Magic magicdata;
    public CHAR.CharaData charaData;
    public CHAR.CharaData TargetCharaData;

    public int exvalue;
    public MAGIC.ExMagic exMagic;
    public List<MAGIC.SpecialMagicEx> specialMagicIces;
    public List<MAGIC.CmdFieldMagicData> CmdFieldMagicDatas;

    public int MpCost;
    public int combovalue;
    public int Trun;
    public int SelectNum;
    public int TotalSelectNum;
    public int TotalBlockValue;

    public bool BattleDamageFlg;
    public int BattleDamageValue;
}
