/*
 * Describes one unlock requirement; valueCurrent reads the stored counter named after the
 * condition type, defaulting to 0.
 */
using System;

[Serializable]
public class RewardCondition
{
    public RewardConditionType rewardConditionType;
    public bool perGame;
    public int valueRequired;

    [ReadOnly]
    public int valueOnGameStart;

    public int valueCurrent
    {
        get
        {
            return GameEngineStorage.Instance.plist.getInt(rewardConditionType.ToString(), 0);
        }
    }
}
