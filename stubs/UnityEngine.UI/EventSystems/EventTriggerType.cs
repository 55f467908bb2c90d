// Stand-in for Unity UI's UnityEngine.EventSystems.EventTriggerType (the engine is not here): the values used, with Unity's numbers.
namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerClick = 4,
    }
}
