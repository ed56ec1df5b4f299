/// <summary>
/// Game-wide constants.
/// </summary>
public static class Defs
{
    /// <summary>
    /// Frames kept by the replay recorder: 30 seconds at 60 frames a second.
    /// </summary>
    public const int recordFrames = 60 * 30;

    /// <summary>
    /// Storage key: how often an interstitial closed without the pro version.
    /// </summary>
    public const string kNoAdsShowCalls = "NoAdsShowCalls";

    /// <summary>
    /// Achievements, by their index in the build configuration's achievement ids; Nothing is none.
    /// </summary>
    public enum Achievements
    {
        Nothing = -1,
        FieldGoalInGame_1,
        ThreePointerInGame,
        PointsInGame_10,
        PointsInGame_20,
        SlamDunk,
    }
}
