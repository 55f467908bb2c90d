/*
 * Lets MatchCollection and GroupCollection be iterated with a callback or exposed as typed
 * sequences for LINQ.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Text.RegularExpressions
{
	public static class Regex_Ex
	{
		public static void ForEach( this MatchCollection _source, Action< Match > _callback )
		{
			// Declaring Match in the foreach casts each element of the collection.
			foreach( Match item in _source )
			{
				_callback( item );
			}
		}

		public static IEnumerable< Match > AsEnumerable( this MatchCollection _source )
		{
			// Cast is lazy, so the matches are read only when the result is enumerated.
			return _source.Cast< Match >();
		}

		public static void ForEach( this GroupCollection _source, Action< Group > _callback )
		{
			foreach( Group item in _source )
			{
				_callback( item );
			}
		}

		public static IEnumerable< Group > AsEnumerable( this GroupCollection _source )
		{
			return _source.Cast< Group >();
		}
	}
}
