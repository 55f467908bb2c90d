using System;

public static class Float_Ex
{
    /// <summary>
    /// Math.Round for floats, e.g. Round(2.5f, 0, MidpointRounding.AwayFromZero) gives 3.
    /// </summary>
    public static float Round(float value, int digits, MidpointRounding mode)
    {
        return (float)Math.Round((double)value, digits, mode);
    }
}
