// Stand-in for TextMesh Pro's TMPro.TMP_Asset (the library is not here): the base of TMP's assets.
using UnityEngine;

namespace TMPro
{
    public abstract class TMP_Asset : ScriptableObject
    {
    }
}
