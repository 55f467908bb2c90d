// Stand-in for Cysharp's Cysharp.Threading.Tasks.UniTaskVoid (the library is not here): the return type of
// fire-and-forget async methods; their exceptions are logged (see UniTaskScheduler).
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks.CompilerServices;

namespace Cysharp.Threading.Tasks
{
    [AsyncMethodBuilder(typeof(AsyncUniTaskVoidMethodBuilder))]
    public readonly struct UniTaskVoid
    {
    }
}
