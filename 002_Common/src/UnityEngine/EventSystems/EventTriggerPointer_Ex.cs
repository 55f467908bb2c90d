/*
 * Adapts typed pointer handlers to EventTrigger's BaseEventData callbacks: each method registers
 * the handler for one pointer trigger type through AddCallback and casts the event to
 * PointerEventData before calling it.
 */
using System;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Pointer callbacks on an EventTrigger; each call adds one more callback (EventTrigger_Ex.AddCallback).
	/// </summary>
	public static class EventTriggerPointer_Ex
	{
		public static void AddPointerClickListener( this EventTrigger own, Action< PointerEventData > action )
		{
			// The EventSystem raises pointer events with PointerEventData, so the direct cast
			// matches what arrives here.
			own.AddCallback( EventTriggerType.PointerClick, x => action( (PointerEventData)x ) );
		}

		public static void AddPointerDownListener( this EventTrigger own, Action< PointerEventData > action )
		{
			own.AddCallback( EventTriggerType.PointerDown, x => action( (PointerEventData)x ) );
		}

		public static void AddPointerEnterListener( this EventTrigger own, Action< PointerEventData > action )
		{
			own.AddCallback( EventTriggerType.PointerEnter, x => action( (PointerEventData)x ) );
		}

		/// <summary>
		/// None of these methods removes a handler once it has been added.
		/// </summary>
		public static void AddPointerExitListener( this EventTrigger own, Action< PointerEventData > action )
		{
			own.AddCallback( EventTriggerType.PointerExit, x => action( (PointerEventData)x ) );
		}
	}
}
