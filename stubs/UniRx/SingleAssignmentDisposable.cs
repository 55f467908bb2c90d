// Stand-in for UniRx's UniRx.SingleAssignmentDisposable (the library is not here): holds one subscription set once;
// disposing it disposes that subscription (or the one set afterwards).
using System;

namespace UniRx
{
    public sealed class SingleAssignmentDisposable : IDisposable
    {
        IDisposable _current;
        bool _disposed;

        public IDisposable Disposable
        {
            get => _current;
            set
            {
                if (_current != null) throw new InvalidOperationException("Disposable is already set");
                _current = value;
                if (_disposed) value?.Dispose();
            }
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _current?.Dispose();
        }
    }
}
