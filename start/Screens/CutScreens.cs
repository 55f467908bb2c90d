// The main scene's prefabs for the cut scene screen (the art is not shipped: placeholders holding the parts the code reads).
using UnityEngine;

public static class CutScreens
{
    public static void Build(GameManager game)
    {
    }
}
