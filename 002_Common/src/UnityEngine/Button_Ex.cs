using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class Button_Ex
	{
		/// <summary>
		/// Leaves call as the only click listener.
		/// </summary>
		public static void RemoveAllAndAddListener( this Button own, UnityAction call )
		{
			own.onClick.RemoveAllListeners();
			own.onClick.AddListener( call );
		}

		/// <summary>
		/// Removes every click listener.
		/// </summary>
		public static void RemoveListener( this Button own )
		{
			own.onClick.RemoveAllListeners();
		}

		/// <summary>
		/// Leaves call as the only secondary (right) click listener, on the button's EventTrigger;
		/// it runs only while the button can be pressed.
		/// </summary>
		public static void RemoveAllAndAddListenerRight( this Button own, UnityAction call )
		{
			var trigger = own.GetComponent< EventTrigger >() ?? own.gameObject.AddComponent< EventTrigger >();
			var entry = trigger.GetOrAddEntry( EventTriggerType.PointerClick );
			entry.callback.RemoveAllListeners();
			entry.callback.AddListener( x =>
			{
				if ( ( (PointerEventData)x ).button == PointerEventData.InputButton.Right && own.IsActive() && own.IsInteractable() )
				{
					call();
				}
			} );
		}
	}
}
