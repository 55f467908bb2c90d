// Stand-in for the namespace DG.Tweening.Plugins.Options of DOTween (the library is not here):
// BattleActionManager.DeathAndHitStop.cs and CutSceneMasterScripts.cs import it but call nothing from it, and a namespace
// exists only through a type in it. This marker is internal and holds nothing.
namespace DG.Tweening.Plugins.Options
{
    internal static class NamespaceMarker { }
}
