using UnityEngine;

/// <summary>
/// One of the people taking turns in party mode. The goal counts are kept in storage under the
/// player's index, so they are saved with it.
/// </summary>
public class PartyPlayer : ScriptableObject
{
    public int index;
    public string playerName;

    public int goalsSelfRound
    {
        get
        {
            return GetGoals("GoalsSelfRound");
        }
        set
        {
            SetGoals("GoalsSelfRound", value);
        }
    }

    public int goalsSelfTotal
    {
        get
        {
            return GetGoals("GoalsSelfTotal");
        }
        set
        {
            SetGoals("GoalsSelfTotal", value);
        }
    }

    public int goalsOtherRound
    {
        get
        {
            return GetGoals("GoalsOtherRound");
        }
        set
        {
            SetGoals("GoalsOtherRound", value);
        }
    }

    public int goalsOtherTotal
    {
        get
        {
            return GetGoals("GoalsOtherTotal");
        }
        set
        {
            SetGoals("GoalsOtherTotal", value);
        }
    }

    int GetGoals(string key)
    {
        return GameEngineStorage.Instance.plist.getInt("PartyPlayer" + index + "/" + key, 0);
    }

    void SetGoals(string key, int value)
    {
        GameEngineStorage.Instance.plist.setInt("PartyPlayer" + index + "/" + key, value);
    }
}
