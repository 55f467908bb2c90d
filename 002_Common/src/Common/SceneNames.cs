/*
 * Scene identifiers; SceneManager loads and unloads scenes by each member's name as a string.
 */
namespace Common
{
    public enum SceneNames
    {
        Boot = 0,
        Main = 1,
        Title,
        SaveSlot,
        MapSelect,
        NaviMenu,
        BattleResult,
        Header,
        ItemStorage,
        DataManager,
        InDungeon,
        UIConfirm,
    }
}
