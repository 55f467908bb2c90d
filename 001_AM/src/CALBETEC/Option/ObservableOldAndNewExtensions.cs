using System;

/// <summary>
/// Pairs each value of a stream with the value before it.
/// </summary>
public static class ObservableOldAndNewExtensions
{
    /// <summary>
    /// Publishes (old, new) for every value after the first; the first value is only kept as the
    /// old one of the next pair. Example: 0, 2, 5 gives (0, 2) then (2, 5).
    /// </summary>
    public static IObservable<(T, T)> AsOldAndNew<T>( this IObservable<T> _source )
    {
        return new OldAndNewObservable<T>( _source );
    }

    private sealed class OldAndNewObservable<T> : IObservable<(T, T)>
    {
        private readonly IObservable<T> _source;

        public OldAndNewObservable( IObservable<T> _source )
        {
            this._source = _source;
        }

        // Each subscriber keeps its own previous value.
        public IDisposable Subscribe( IObserver<(T, T)> _observer )
        {
            return _source.Subscribe( new PairObserver( _observer ) );
        }

        private sealed class PairObserver : IObserver<T>
        {
            private readonly IObserver<(T, T)> _observer;
            private bool _hasOld;
            private T _old;

            public PairObserver( IObserver<(T, T)> _observer )
            {
                this._observer = _observer;
            }

            public void OnNext( T _value )
            {
                if( _hasOld )
                {
                    _observer.OnNext( ( _old, _value ) );
                }
                _old    = _value;
                _hasOld = true;
            }

            public void OnError( Exception _error ) => _observer.OnError( _error );

            public void OnCompleted() => _observer.OnCompleted();
        }
    }
}
