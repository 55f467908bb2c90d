// Stand-in for the namespaces Cysharp.Threading.Tasks.Linq and Cysharp.Threading.Tasks.Triggers of UniTask (the
// library is not here): BattleManager.HelpScreens.cs and DungeonManager.cs import them but call nothing from them, and
// a namespace exists only through a type in it. These markers are internal and hold nothing.
namespace Cysharp.Threading.Tasks.Linq
{
    internal static class NamespaceMarker { }
}

namespace Cysharp.Threading.Tasks.Triggers
{
    internal static class NamespaceMarker { }
}
