// Stand-in for Unity UI's UnityEngine.EventSystems.PointerEventData (the engine is not here): the data of a pointer event.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
