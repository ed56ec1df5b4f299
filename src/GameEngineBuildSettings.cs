/*
 * Holds the list of build configurations and the name of the active one, loaded from a resources
 * prefab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameEngineBuildSettings : MonoBehaviour
{
    [ReadOnly]
    [SerializeField]
    public string activeConfigurationName;

    [SerializeField]
    public List<GameEngineBuildConfiguration> configurations;

    [HideInInspector]
    [NonSerialized]
    public GameEngineBuildConfiguration activeConfiguration;

    public static GameEngineBuildSettings getPrefab()
    {
        UnityEngine.Object prefab = Resources.Load("GameEngineBuildSettings");
        // If the resource is missing or is not a GameObject, the cast gives null and GetComponent
        // throws.
        return (prefab as GameObject).GetComponent<GameEngineBuildSettings>();
    }

    public GameEngineBuildConfiguration GetActiveConfiguration()
    {
        // The first configuration whose name matches wins; with no match the method returns null.
        foreach (var item in configurations)
        {
            if (item.configurationName == activeConfigurationName)
            {
                return item;
            }
        }
        return null;
    }
}
