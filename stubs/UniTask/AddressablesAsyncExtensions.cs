// Stand-in for Cysharp's AddressablesAsyncExtensions (the library is not here): ToUniTask of an Addressables
// AsyncOperationHandle<T>, which completes with the handle's Result when the load ends (on the frame loop) and faults
// when the load failed.
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Cysharp.Threading.Tasks
{
    public static class AddressablesAsyncExtensions
    {
        public static UniTask<T> ToUniTask<T>(this AsyncOperationHandle<T> handle)
        {
            var promise = new UniTaskPromise<T>();
            handle.Completed += h =>
            {
                if (h.Status == AsyncOperationStatus.Failed)
                    promise.TrySetException(new InvalidOperationException("Addressables load of " + typeof(T).Name + " failed."));
                else
                    promise.TrySetResult(h.Result);
            };
            return new UniTask<T>(promise);
        }
    }
}
