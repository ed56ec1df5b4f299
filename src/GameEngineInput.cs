using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Input per controller slot over the engine's input. A button or axis of slot p (0..3) is the
/// engine's input of the name with "_P" and p + 1 appended, e.g. "Fire_P1"; player -1 is any: the
/// plain name or any slot.
/// </summary>
public class GameEngineInput : GameEngineSingleton<GameEngineInput>
{
    public const int maxPlayers = 4;

    public delegate void ControllerDisconnectedDelegate();
    /// <summary>
    /// Raised from Update when a connected controller goes away.
    /// </summary>
    public static event ControllerDisconnectedDelegate onControllerDisconnected;

    private bool touchSeen;

    /// <summary>
    /// True where the build supports touch, and on any device once a touch has been seen.
    /// </summary>
    public bool hasTouch
    {
        get
        {
            return touchSeen || GameEngine.buildConfiguration.touchSupported;
        }
    }

    private int connectedControllers;

    public Touch[] touches
    {
        get
        {
            return Input.touches;
        }
    }

    void Awake()
    {
        connectedControllers = CountControllers();
    }

    void Update()
    {
        if (Input.touchCount > 0)
        {
            touchSeen = true;
        }

        int controllers = CountControllers();
        if (controllers < connectedControllers && onControllerDisconnected != null)
        {
            onControllerDisconnected();
        }
        connectedControllers = controllers;
    }

    private static string InputName(string name, int player)
    {
        return name + "_P" + (player + 1);
    }

    public bool GetButton(string name, int player)
    {
        return ReadButton(name, player, Input.GetButton);
    }

    public bool GetButtonDown(string name, int player)
    {
        return ReadButton(name, player, Input.GetButtonDown);
    }

    private static bool ReadButton(string name, int player, System.Func<string, bool> read)
    {
        if (player >= 0)
        {
            return read(InputName(name, player));
        }
        for (int i = 0; i < maxPlayers; i++)
        {
            if (read(InputName(name, i)))
            {
                return true;
            }
        }
        return read(name);
    }

    /// <summary>
    /// For any player, the value farthest from zero.
    /// </summary>
    public float GetAxis(string name, int player)
    {
        if (player >= 0)
        {
            return Input.GetAxis(InputName(name, player));
        }
        float value = Input.GetAxis(name);
        for (int i = 0; i < maxPlayers; i++)
        {
            float slotValue = Input.GetAxis(InputName(name, i));
            if (Mathf.Abs(slotValue) > Mathf.Abs(value))
            {
                value = slotValue;
            }
        }
        return value;
    }

    public bool IsControllerConnected()
    {
        return CountControllers() > 0;
    }

    /// <summary>
    /// The name of the first connected controller, empty when there is none.
    /// </summary>
    public string GetControllerName()
    {
        foreach (string name in Input.GetJoystickNames())
        {
            if (!string.IsNullOrEmpty(name))
            {
                return name;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Turns menu navigation by buttons and axes on or off in the current event system.
    /// </summary>
    public void SendNavigationEvents(bool send)
    {
        if (EventSystem.current != null)
        {
            EventSystem.current.sendNavigationEvents = send;
        }
    }

    /// <summary>
    /// The engine keeps an empty name in the slot of a controller that went away.
    /// </summary>
    private static int CountControllers()
    {
        int count = 0;
        foreach (string name in Input.GetJoystickNames())
        {
            if (!string.IsNullOrEmpty(name))
            {
                count++;
            }
        }
        return count;
    }
}
