// The main scene's prefabs for the title, save/load, options, language, tutorial, logo and clear data screens (the art is not shipped: placeholders holding the parts the code reads).
using UnityEngine;

public static class TitleScreens
{
    public static void Build(GameManager game)
    {
    }
}
