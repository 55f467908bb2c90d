// Stand-in for Cysharp's UniTaskExtensions (the library is not here): Forget, ToCoroutine and ToCancellationToken as
// the game calls them.
using System;
using System.Collections;
using System.Threading;

namespace Cysharp.Threading.Tasks
{
    public static class UniTaskExtensions
    {
        // Lets the task run unobserved; an exception it ends with is logged.
        public static void Forget(this UniTask task)
        {
            var awaiter = task.GetAwaiter();
            awaiter.OnCompleted(() =>
            {
                try { awaiter.GetResult(); }
                catch (Exception ex) { UniTaskScheduler.PublishUnobservedTaskException(ex); }
            });
        }

        // A coroutine that waits one frame at a time until the task has completed, then rethrows its exception if any.
        public static IEnumerator ToCoroutine(this UniTask task)
        {
            var awaiter = task.GetAwaiter();
            while (!awaiter.IsCompleted) yield return null;
            awaiter.GetResult();
        }

        // A token that is cancelled once the task has completed, however it ended.
        public static CancellationToken ToCancellationToken<T>(this UniTask<T> task)
        {
            var cts = new CancellationTokenSource();
            var awaiter = task.GetAwaiter();
            awaiter.OnCompleted(() =>
            {
                try { awaiter.GetResult(); }
                catch (Exception ex) { UniTaskScheduler.PublishUnobservedTaskException(ex); }
                cts.Cancel();
                cts.Dispose();
            });
            return cts.Token;
        }
    }
}
