// Stand-in for ProCamera2D's Com.LuisPedroFonseca.ProCamera2D.ProCamera2D (the library is not here): the game only
// enables and disables the camera component; it does not move the camera here.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
    }
}
