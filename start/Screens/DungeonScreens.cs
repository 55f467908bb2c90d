// The main scene's prefabs for the BDUI and dungeon screens (the art is not shipped: placeholders holding the parts the code reads).
using UnityEngine;

public static class DungeonScreens
{
    public static void Build(GameManager game)
    {
    }
}
