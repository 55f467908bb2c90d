// The main scene's prefabs for the battle screen (the art is not shipped: placeholders holding the parts the code reads).
using UnityEngine;

public static class BattleScreens
{
    public static void Build(GameManager game)
    {
    }
}
