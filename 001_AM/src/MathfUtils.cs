public static class MathfUtils
{
    /// <summary>
    /// Wraps value into [min, max), in both directions: Wrap(-1, 0, 4) gives 3, Wrap(4, 0, 4)
    /// gives 0.
    /// </summary>
    public static int Wrap(int value, int min, int max)
    {
        int range = max - min;
        int r = (value - min) % range;
        if (r < 0)
        {
            r += range;
        }
        return min + r;
    }
}
