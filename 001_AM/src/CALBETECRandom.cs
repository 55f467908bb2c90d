using System;

/// <summary>
/// Seeded random numbers for the dungeon run. Every draw is counted, so a saved run can reseed
/// and replay the same number of draws to continue the same sequence.
/// </summary>
public static class CALBETECRandom
{
    private static Random _random = new Random();
    private static int _count;

    public static void SetSeed(int seed)
    {
        _random = new Random(seed);
        _count = 0;
    }

    /// <summary>
    /// Number of draws since the last SetSeed.
    /// </summary>
    public static int GetRandomGenerationCount()
    {
        return _count;
    }

    /// <summary>
    /// Draws and discards count numbers, to be called right after SetSeed.
    /// </summary>
    public static void ReproduceRandom(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Next();
        }
    }

    /// <summary>
    /// Integer from min up to but not including max, as Unity's Random.Range: with min above
    /// max it lies in (max, min], and with min equal to max it is min.
    /// </summary>
    public static int Range(int min, int max)
    {
        double r = Next();
        if (max < min)
        {
            return min - (int)Math.Floor(r * (min - max));
        }
        return min + (int)Math.Floor(r * (max - min));
    }

    /// <summary>
    /// Float between min and max.
    /// </summary>
    public static float Range(float min, float max)
    {
        double r = Next();
        return (float)(min + r * (max - min));
    }

    // Each Range call takes exactly one draw, whatever its type, so replays stay aligned.
    private static double Next()
    {
        _count++;
        return _random.NextDouble();
    }
}
