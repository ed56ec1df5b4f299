// Stand-in for the analytics service, which can't be had here: LogEvent writes the event and its
// values to the log.
using UnityEngine;
using System.Collections.Generic;

public class GameEngineAnalytics : GameEngineSingleton<GameEngineAnalytics>
{
    public void LogEvent(string eventName, Dictionary<string, object> parameters = null, string category = null, string label = null)
    {
        string text = "GameEngineAnalytics: " + eventName;
        if (category != null || label != null)
        {
            text += " [" + category + "/" + label + "]";
        }
        if (parameters != null)
        {
            foreach (KeyValuePair<string, object> parameter in parameters)
            {
                text += " " + parameter.Key + "=" + parameter.Value;
            }
        }
        Debug.Log(text);
    }
}
