// Stand-in for UniRx's UniRx.ReactiveProperty<T> (the library is not here): a value that publishes itself to each
// new subscriber and then every change (setting an equal value publishes nothing).
using System;
using System.Collections.Generic;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        T _value;
        readonly System.Reactive.Subjects.Subject<T> _publisher = new System.Reactive.Subjects.Subject<T>();

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue) { _value = initialValue; }

        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                _publisher.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(_value);
            return _publisher.Subscribe(observer);
        }

        public override string ToString() => _value == null ? "(null)" : _value.ToString();
    }
}
