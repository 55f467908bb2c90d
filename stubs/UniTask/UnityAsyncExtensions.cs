// Stand-in for Cysharp's UnityAsyncExtensions (the library is not here): ToUniTask of a UnityEngine.AsyncOperation,
// which completes when the operation does (on the frame loop).
using UnityEngine;

namespace Cysharp.Threading.Tasks
{
    public static class UnityAsyncExtensions
    {
        public static UniTask ToUniTask(this AsyncOperation asyncOperation)
        {
            if (asyncOperation.isDone) return default;
            var promise = new UniTaskPromise();
            asyncOperation.completed += _ => promise.TrySetResult();
            return new UniTask(promise);
        }
    }
}
