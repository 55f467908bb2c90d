// Stand-in for UniRx's UniRx.CompositeDisposable (the library is not here): a collection of subscriptions disposed
// together; once disposed, anything added later is disposed at once.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly List<IDisposable> _items = new List<IDisposable>();
        bool _disposed;

        public int Count => _items.Count;
        public bool IsReadOnly => false;

        public void Add(IDisposable item)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            if (_disposed) { item.Dispose(); return; }
            _items.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            if (!_items.Remove(item)) return false;
            item.Dispose();
            return true;
        }

        public void Clear()
        {
            var items = _items.ToArray();
            _items.Clear();
            foreach (var d in items) d.Dispose();
        }

        public bool Contains(IDisposable item) => _items.Contains(item);

        public void CopyTo(IDisposable[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Clear();
        }

        // Enumerates a copy, so disposing items while enumerating is safe.
        public IEnumerator<IDisposable> GetEnumerator() => ((IEnumerable<IDisposable>)_items.ToArray()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
