using UnityEngine;

public static class Behabiour_Ex
{
    /// <summary>
    /// Sets enabled on a component that may be missing: a null or destroyed one is skipped.
    /// </summary>
    public static void SetEnable(this Behaviour self, bool enable)
    {
        if (self == null)
        {
            return;
        }
        self.enabled = enable;
    }
}
