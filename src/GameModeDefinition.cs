/// <summary>
/// A game mode offered to the player; being a reward item it can be locked until earned.
/// </summary>
public class GameModeDefinition : RewardItem
{
    public GameMode gameMode;
    public bool partyMode;
    public bool recordingSupported;

    /// <summary>
    /// Only set for GameMode.Season.
    /// </summary>
    public SeasonDefinition seasonDefinition;
}
