// Stand-in for UniTask's UniTaskScheduler (the library is not here): where exceptions of fire-and-forget tasks
// (Forget, async UniTaskVoid) go. As in UniTask by default, cancellations are dropped and the rest logged.
using System;
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    internal static class UniTaskScheduler
    {
        public static void PublishUnobservedTaskException(Exception ex)
        {
            if (ex is OperationCanceledException) return;
            Debug.LogException(ex);
        }
    }
}
