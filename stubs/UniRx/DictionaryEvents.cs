// Stand-in for UniRx's DictionaryAddEvent, DictionaryRemoveEvent and DictionaryReplaceEvent (the library is not
// here): what ReactiveDictionary reports; the game logs their ToString.
namespace UniRx
{
    public readonly struct DictionaryAddEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }

        public DictionaryAddEvent(TKey key, TValue value) { Key = key; Value = value; }

        public override string ToString() => string.Format("Key:{0} Value:{1}", Key, Value);
    }

    public readonly struct DictionaryRemoveEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue Value { get; }

        public DictionaryRemoveEvent(TKey key, TValue value) { Key = key; Value = value; }

        public override string ToString() => string.Format("Key:{0} Value:{1}", Key, Value);
    }

    public readonly struct DictionaryReplaceEvent<TKey, TValue>
    {
        public TKey Key { get; }
        public TValue OldValue { get; }
        public TValue NewValue { get; }

        public DictionaryReplaceEvent(TKey key, TValue oldValue, TValue newValue) { Key = key; OldValue = oldValue; NewValue = newValue; }

        public override string ToString() => string.Format("Key:{0} OldValue:{1} NewValue:{2}", Key, OldValue, NewValue);
    }
}
