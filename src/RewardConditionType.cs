/// <summary>
/// What a reward condition counts. Each name is the storage key of its counter, so the names must
/// not change.
/// </summary>
public enum RewardConditionType
{
    GamesPlayed,
    GamesWon,
    Dunks,
    ThreePointers,
    Points,
    ThrowsOnBasket,
    FreeThrowsTries,
    FreeThrowsCompleted,
    FoulsPerformed,
    FoulsReceived,
    SeasonsWon,
    TutorialStarted,
    QuickgameStarted,
    LikeFacebook,
    LikeTwitter,
    RateApp,
}
