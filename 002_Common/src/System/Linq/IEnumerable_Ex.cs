/*
 * LINQ-style extensions for pairing items with their positions, running an action per item, and
 * splitting a sequence into fixed-size chunks. Indexes count from 0 in enumeration order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Linq
{
    public static class IEnumerable_Ex
    {
        public static IEnumerable<( T item, int index )> Indexed<T>( this IEnumerable<T> source )
        {
            // Checked outside the local iterator so the exception is thrown at call time rather
            // than on first enumeration.
            if( source is null ) throw new ArgumentNullException( nameof( source ) );

            IEnumerable<( T, int )> Iterator()
            {
                var i = 0;
                foreach ( var item in source )
                {
                    yield return (item, i);
                    i++;
                }
            }
            return Iterator();
        }

        public static void ForEach<T>( this IEnumerable<T> _source, Action<T> _action )
        {
            foreach( var x in _source )
            {
                _action( x );
            }
        }

        /// <summary>
        /// The index passed to the action starts at 0 and rises by one per item.
        /// </summary>
        public static void ForEach<T>( this IEnumerable<T> _source, Action<T,int> _action )
        {
            var index = 0;
            foreach( var x in _source )
            {
                _action( x, index );
                index++;
            }
        }

        public static IEnumerable<IEnumerable<T>> Chunk<T>( this IEnumerable<T> source, int chunkSize )
        {
            if ( chunkSize <= 0 )
                throw new ArgumentException( "Chunk size must be greater than 0.", nameof( chunkSize ) );

            // Each chunk and the remainder are lazy Take/Skip queries over the original source, so
            // each loop re-enumerates it from the start, and the source must support repeated
            // enumeration. For example, 5 items with size 2 give chunks of 2, 2 and 1.
            while ( source.Any() )
            {
                yield return source.Take( chunkSize );
                source = source.Skip( chunkSize );
            }
        }

        //===============================================================
        // 特殊メソッド
        //===============================================================
        public static IEnumerable<(T value, int index)> AsIndexed<T>( this IEnumerable<T> source )
            => source.Select( (x, i) => (x, i) );

        /// <summary>
        /// When nothing matches, FirstOrDefault returns a default tuple, so the result is 0, the
        /// same as a match on the first item.
        /// </summary>
        public static int IndexOfAsEnumerable<T>( this IEnumerable<T> source, Func<T, bool> compare )
            => source.AsIndexed().FirstOrDefault( x => compare( x.value ) ).index;
    }
}
