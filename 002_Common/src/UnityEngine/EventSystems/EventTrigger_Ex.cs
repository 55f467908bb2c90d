/*
 * Adds listeners to an EventTrigger, reusing the existing entry for an event type or creating one.
 */
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
	public static class EventTrigger_Ex
	{
		public static EventTrigger.Entry GetOrAddEntry( this EventTrigger own, EventTriggerType type )
		{
			var entries = own.triggers;
			// Only the first entry with this type is used, and a new one is appended only when
			// none exists, so repeated AddCallback calls share one entry.
			var result = entries.Find( x => x.eventID == type );
			if	( result == null )
			{
				result = new EventTrigger.Entry()
						 {
							 eventID = type
						 };
				entries.Add( result );
			}

			return result;
		}

		public static void AddCallback( this EventTrigger own, EventTriggerType type, UnityAction< BaseEventData > callback )
		{
			own.GetOrAddEntry( type ).callback.AddListener( callback );
		}
	}
}
