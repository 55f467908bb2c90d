// The main scene's prefabs for the character, amulet and magic select screens, the reward, rest and result screens (the art is not shipped: placeholders holding the parts the code reads).
using UnityEngine;

public static class SelectScreens
{
    public static void Build(GameManager game)
    {
    }
}
