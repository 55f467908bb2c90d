// Stand-in for Unity UI's UnityEngine.EventSystems.UIBehaviour (the engine is not here): the base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Found by name like every message method; the components below override them.
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
