// Stand-in for ProCamera2D's Com.LuisPedroFonseca.ProCamera2D.BasePC2D (the library is not here): the base of its
// camera extensions.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public abstract class BasePC2D : MonoBehaviour
    {
    }
}
