// Stand-in for Unity's UnityEngine.RectOffset (the engine is not here): the edge offsets of a layout group's
// padding, the only place the game reaches it.
using System;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        private int m_Top, m_Bottom;

        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
    }
}
