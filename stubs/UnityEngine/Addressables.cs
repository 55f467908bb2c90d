// Stand-in for Unity's Addressables (the engine is not here): loads answer what AssetRegistry holds, on the next frame.
using System;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<TObject>
    {
        internal sealed class Op
        {
            public TObject result;
            public AsyncOperationStatus status;
            public bool done;
            public Action<AsyncOperationHandle<TObject>> completed;
        }

        readonly Op _op;
        internal AsyncOperationHandle(Op op) { _op = op; }

        public TObject Result { get { return _op.result; } }
        public bool IsDone { get { return _op.done; } }
        public AsyncOperationStatus Status { get { return _op.status; } }
        // A handler added after completion runs at once, as in Addressables.
        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add { if (_op.done) value(this); else _op.completed += value; }
            remove { _op.completed -= value; }
        }

        internal void Complete(TObject result)
        {
            _op.result = result;
            _op.status = result != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            _op.done = true;
            _op.completed?.Invoke(this);
        }
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public static class Addressables
    {
        // The asset registered under the key; for an unregistered art, sound or font asset a blank one named after
        // the key; else null (status Failed).
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var handle = new AsyncOperationHandle<TObject>(new AsyncOperationHandle<TObject>.Op());
            string k = key?.ToString();
            var op = new AsyncOperation(() =>
            {
                object asset = AssetRegistry.Find(k) ?? AssetRegistry.Placeholder(typeof(TObject), k);
                handle.Complete(asset is TObject t ? t : default);
            });
            FrameLoop.AddOperation(op);
            return handle;
        }

        // Nothing is held in memory for an asset here, so there is nothing to free.
        public static void Release<TObject>(TObject obj) { }
    }
}
