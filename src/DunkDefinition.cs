/// <summary>
/// A dunk the player can earn; once unlocked the players may use it.
/// </summary>
public class DunkDefinition : RewardItem
{
}
