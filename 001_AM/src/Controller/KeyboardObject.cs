using UnityEngine;

namespace Controller
{
    /// <summary>
    /// Key icons of the keyboard and mouse.
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObject/Controller/Keyboard")]
    public class KeyboardObject : ControllerObjectBase
    {
    }
}
