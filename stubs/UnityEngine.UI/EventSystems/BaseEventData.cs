// Stand-in for Unity UI's UnityEngine.EventSystems.BaseEventData (the engine is not here): the data an event carries.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }
}
