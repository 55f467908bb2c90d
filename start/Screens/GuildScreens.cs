// The main scene's prefabs for the guild and the screens opened from it (the art is not shipped: placeholders holding the parts the code reads).
using UnityEngine;

public static class GuildScreens
{
    public static void Build(GameManager game)
    {
    }
}
