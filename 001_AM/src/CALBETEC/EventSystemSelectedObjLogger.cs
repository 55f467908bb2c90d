/*
 * Logs each change of the EventSystem's selected GameObject through DebugLog in the chosen color,
 * but only while _enableLog is on; the flag is checked per value, so toggling it at runtime takes
 * effect without resubscribing.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CALBETEC
{
    /// <summary>
    /// EventSystemで選択中のゲームオブジェクトをロギングする
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(EventSystem))]
    public class EventSystemSelectedObjLogger : MonoBehaviour
    {
        [SerializeField] private bool _enableLog = false;
        [SerializeField] private EventSystem _target;
        [SerializeField] private DebugLog.LogColors _logColor = DebugLog.LogColors.Gray;

        private void Start()
        {
            // Changes that happen while logging is off are dropped, not replayed when logging is
            // turned back on.
            _target.ObserveEveryValueChanged( x => x.currentSelectedGameObject )
                .Where( _ => _enableLog )
                .Subscribe( x =>
                {
                    DebugLog.Log( $"EventSystem Selected: {x}", _logColor );
                });
        }

        void Reset()
        {
            TryGetComponent(out _target);
        }
    }
}
