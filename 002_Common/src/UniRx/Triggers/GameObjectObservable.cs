/*
 * Turns a GameObject's enable and disable events into one stream of true and false.
 */
using System;
using UnityEngine;

namespace UniRx.Triggers
{
	public static class GameObjectObservable
	{
		/// <summary>
		/// IsActiveを呼んだ時のみ発火させるObservable
		/// </summary>
		public static IObservable<bool> OnChangeActiveAsObservable( this GameObject? _self )
		{
            // A null or destroyed object yields an empty stream, with no triggers subscribed.
            return !_self ? UniRx.Observable.Empty<bool>()
			         : UniRx.Observable.Merge(
					     _self.OnEnableAsObservable().Select( _ => true ),
						  _self.OnDisableAsObservable().Select( _ => false )
					  );
		}
	}
}
