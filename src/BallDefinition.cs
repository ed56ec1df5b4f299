/// <summary>
/// A ball the player can earn.
/// </summary>
public class BallDefinition : RewardItem
{
}
