/*
 * AsOldAndNew wraps a source so that each subscriber gets its own PairObserver, which remembers
 * the last value and emits it paired with the next one, while errors and completion pass straight
 * through.
 */
using System;

namespace UniRx
{
	public static class OldAndNewObservable
	{
		/// <summary>
		/// Pairs each value with the one before it, from the second value on: 0, 2, 1 gives
		/// (0, 2), (2, 1).
		/// </summary>
		public static IObservable< (T, T) > AsOldAndNew< T >( this IObservable< T > _source )
		{
			return new OldAndNew< T >( _source );
		}

		private class OldAndNew< T > : IObservable< (T, T) >
		{
			private readonly IObservable< T > _source;

			public OldAndNew( IObservable< T > source )
			{
				_source = source;
			}

			public IDisposable Subscribe( IObserver< (T, T) > observer )
			{
				// A new PairObserver per subscription keeps the pairing state of each subscriber
				// apart.
				return _source.Subscribe( new PairObserver( observer ) );
			}

			private class PairObserver : IObserver< T >
			{
				private readonly IObserver< (T, T) > _observer;
				/// <summary>
				/// A flag rather than a null check, so that default values such as 0 or null still
				/// count as a previous value.
				/// </summary>
				private bool _hasOld;
				private T _old;

				public PairObserver( IObserver< (T, T) > observer )
				{
					_observer = observer;
				}

				public void OnNext( T value )
				{
					if ( _hasOld )
					{
						_observer.OnNext( ( _old, value ) );
					}
					// Stored after emitting, so the pair holds the previous value rather than the
					// current one.
					_old = value;
					_hasOld = true;
				}

				public void OnError( Exception error )
				{
					_observer.OnError( error );
				}

				public void OnCompleted()
				{
					_observer.OnCompleted();
				}
			}
		}
	}
}
