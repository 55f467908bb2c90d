/// <summary>
/// Holds a text template and the values that UtilityManager.StringFormattingConv puts into its
/// [TOKEN] slots. Every slot starts empty.
/// </summary>
public class StringConv
{
    public string format = "";

    public string VALUE = "";
    public string VALUE_B = "";
    public string VALUE_F = "";
    public string VALUE_F_G = "";
    public string VALUE_I = "";
    public string VALUE_TYPE = "";

    public string TURN = "";
    public string TURN_B = "";

    public string MAGIC_A = "";
    public string MAGIC_B = "";
    public string MAGICTYPE = "";
    public string CARD = "";
    public string ELEMENT = "";

    public string BUFFDEBUFF_NAME = "";
    public string BATTLE_GIMMICK_V = "";
    public string CRITICAL_DMG = "";

    public string CHARA_NAME = "";
    public string SKILL_NAME = "";
    public string ITEM = "";
    public string ITEM_NAME = "";
    public string DIFFICULTY = "";
}
