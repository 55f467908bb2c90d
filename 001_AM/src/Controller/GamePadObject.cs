using UnityEngine;

namespace Controller
{
    /// <summary>
    /// Button icons of one gamepad family (Xbox, PS4, PS5, Switch).
    /// </summary>
    [CreateAssetMenu(menuName = "ScriptableObject/Controller/GamePad")]
    public class GamePadObject : ControllerObjectBase
    {
    }
}
