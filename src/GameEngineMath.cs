using UnityEngine;

public static class GameEngineMath
{
    /// <summary>
    /// True in percentTrue of 100 calls, e.g. 20 gives true one time in five.
    /// </summary>
    public static bool GetRandomBool(int percentTrue)
    {
        return Random.Range(0, 100) < percentTrue;
    }

    /// <summary>
    /// Maps value from srcMin..srcMax linearly onto dstAtMin..dstAtMax, clamped to the ends: with
    /// (7, 25, 0.75, 0.2) a value of 7 or less gives 0.75, 16 gives 0.475, 25 or more gives 0.2.
    /// The destination may run downward, hence "inverted".
    /// </summary>
    public static float ScaleValueInvertedWithSourceClamped(float value, float srcMin, float srcMax, float dstAtMin, float dstAtMax)
    {
        float t = Mathf.Clamp01((value - srcMin) / (srcMax - srcMin));
        return dstAtMin + (dstAtMax - dstAtMin) * t;
    }
}
