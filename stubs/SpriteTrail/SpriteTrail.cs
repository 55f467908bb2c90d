// Stand-in for the SpriteTrail asset's Trail2D.SpriteTrail (the library is not here): a trail of sprite copies
// behind a moving sprite; here it holds its settings and draws nothing.
using UnityEngine;

namespace Trail2D
{
    public class SpriteTrail : MonoBehaviour
    {
        [System.Serializable]
        public class TrailProperties
        {
            public bool overrideRenderer;
            public Material material;
        }

        public TrailProperties properties = new TrailProperties();
    }
}
