// Stand-in for Unity UI's UnityEngine.EventSystems.ExecuteEvents (the engine is not here): sends an event to the
// handlers on one GameObject. With no input module here, the host sends pointer and submit events through it too.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only seven of Unity's event functions are here, and there is no ExecuteHierarchy,
    /// GetEventHandler or CanHandleEvent.
    /// </summary>
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>
        /// Unity checks the data with ValidateEventData, which throws ArgumentException on a wrong
        /// type or null; these casts throw InvalidCastException on a wrong type and pass null on,
        /// and Execute logs either.
        /// </summary>
        private static void Execute(IPointerEnterHandler handler, BaseEventData eventData) { handler.OnPointerEnter((PointerEventData)eventData); }
        private static void Execute(IPointerExitHandler handler, BaseEventData eventData) { handler.OnPointerExit((PointerEventData)eventData); }
        private static void Execute(IPointerDownHandler handler, BaseEventData eventData) { handler.OnPointerDown((PointerEventData)eventData); }
        private static void Execute(IPointerClickHandler handler, BaseEventData eventData) { handler.OnPointerClick((PointerEventData)eventData); }
        private static void Execute(ISelectHandler handler, BaseEventData eventData) { handler.OnSelect(eventData); }
        private static void Execute(IDeselectHandler handler, BaseEventData eventData) { handler.OnDeselect(eventData); }
        private static void Execute(ISubmitHandler handler, BaseEventData eventData) { handler.OnSubmit(eventData); }

        private static readonly EventFunction<IPointerEnterHandler> s_PointerEnterHandler = Execute;
        private static readonly EventFunction<IPointerExitHandler> s_PointerExitHandler = Execute;
        private static readonly EventFunction<IPointerDownHandler> s_PointerDownHandler = Execute;
        private static readonly EventFunction<IPointerClickHandler> s_PointerClickHandler = Execute;
        private static readonly EventFunction<ISelectHandler> s_SelectHandler = Execute;
        private static readonly EventFunction<IDeselectHandler> s_DeselectHandler = Execute;
        private static readonly EventFunction<ISubmitHandler> s_SubmitHandler = Execute;

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return s_PointerEnterHandler; } }
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return s_PointerExitHandler; } }
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return s_PointerDownHandler; } }
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return s_PointerClickHandler; } }
        public static EventFunction<ISelectHandler> selectHandler { get { return s_SelectHandler; } }
        public static EventFunction<IDeselectHandler> deselectHandler { get { return s_DeselectHandler; } }
        public static EventFunction<ISubmitHandler> submitHandler { get { return s_SubmitHandler; } }

        // The handlers of the target that should get the event: components that implement T and, for a
        // Behaviour, are active and enabled (as Unity checks).
        private static List<T> GetEventList<T>(GameObject go) where T : IEventSystemHandler
        {
            var results = new List<T>();
            if (go == null || !go.activeInHierarchy) return results;
            foreach (var component in go.GetComponents<Component>())
            {
                if (!(component is T handler)) continue;
                if (component is Behaviour behaviour && !behaviour.isActiveAndEnabled) continue;
                results.Add(handler);
            }
            return results;
        }

        // Runs the function on every handler of the target; true when there was at least one.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            var handlers = GetEventList<T>(target);
            foreach (var handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }
    }
}
