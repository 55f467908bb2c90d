/*
 * Adds a Toggle extension that emits only when the toggle turns on, and returns an empty stream
 * for a missing toggle.
 */
using System;
using UnityEngine.UI;

namespace UniRx
{
    public static class ToggleObservable
    {
        /// <summary>
        /// OnValueChangedAsObservable のトグルオンのみに絞ったもの
        /// </summary>
        public static IObservable<bool> OnValueChangedOnlyOnAsObservable( this Toggle? _self )
        {
            // Unity's overloaded null check makes a destroyed Toggle also get the empty stream,
            // which completes at once.
            if( !_self )
            {
                return Observable.Empty<bool>();
            }

            return _self.OnValueChangedAsObservable() // トグルの値を更新
                .Where( x => x );    // トグルオンのみ
        }
    }
}
