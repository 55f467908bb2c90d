// Stand-in for UniRx's UniRx.ReactiveDictionary<TKey, TValue> (the library is not here): a dictionary that reports
// each add, remove and replace to the streams ObserveAdd, ObserveRemove and ObserveReplace.
using System;
using System.Collections.Generic;

namespace UniRx
{
    /// <summary>
    /// Unlike UniRx's ReactiveDictionary, this stub has no Add, Clear or Count members, no
    /// ObserveCountChanged or ObserveReset streams and no Dispose; only the indexer setter and
    /// Remove publish events.
    /// </summary>
    public class ReactiveDictionary<TKey, TValue>
    {
        readonly Dictionary<TKey, TValue> _inner = new Dictionary<TKey, TValue>();
        readonly Subject<DictionaryAddEvent<TKey, TValue>> _add = new Subject<DictionaryAddEvent<TKey, TValue>>();
        readonly Subject<DictionaryRemoveEvent<TKey, TValue>> _remove = new Subject<DictionaryRemoveEvent<TKey, TValue>>();
        readonly Subject<DictionaryReplaceEvent<TKey, TValue>> _replace = new Subject<DictionaryReplaceEvent<TKey, TValue>>();

        // Setting a key that exists replaces its value; a new key is an add.
        public TValue this[TKey key]
        {
            get => _inner[key];
            set
            {
                if (_inner.TryGetValue(key, out var oldValue))
                {
                    _inner[key] = value;
                    _replace.OnNext(new DictionaryReplaceEvent<TKey, TValue>(key, oldValue, value));
                }
                else
                {
                    _inner[key] = value;
                    _add.OnNext(new DictionaryAddEvent<TKey, TValue>(key, value));
                }
            }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys => _inner.Keys;
        public Dictionary<TKey, TValue>.ValueCollection Values => _inner.Values;

        public bool ContainsKey(TKey key) => _inner.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => _inner.TryGetValue(key, out value);

        public bool Remove(TKey key)
        {
            if (!_inner.TryGetValue(key, out var oldValue)) return false;
            _inner.Remove(key);
            _remove.OnNext(new DictionaryRemoveEvent<TKey, TValue>(key, oldValue));
            return true;
        }

        public IObservable<DictionaryAddEvent<TKey, TValue>> ObserveAdd() => _add;
        public IObservable<DictionaryRemoveEvent<TKey, TValue>> ObserveRemove() => _remove;
        public IObservable<DictionaryReplaceEvent<TKey, TValue>> ObserveReplace() => _replace;
    }
}
