// Stand-in for Unity UI's UnityEngine.EventSystems.PointerEventData (the engine is not here): the data of a pointer
// event, with the button that made it.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
    }
}
