using UnityEngine;

/// <summary>
/// The game's engine layer: the active build configuration, the current screen location, and the
/// screen change event.
/// </summary>
public class GameEngine : GameEngineSingleton<GameEngine>
{
    public delegate void ScreenPropertiesChangedDelegate();
    /// <summary>
    /// Raised from Update in the first frame that sees a new screen width, height or orientation.
    /// </summary>
    public static event ScreenPropertiesChangedDelegate screenPropertiesChanged;

    public static GameEngineBuildConfiguration buildConfiguration = GameEngineBuildSettings.getPrefab().GetActiveConfiguration();

    /// <summary>
    /// Name of the screen the player is on, e.g. "Game".
    /// </summary>
    public string location;

    private int screenWidth;
    private int screenHeight;
    private ScreenOrientation screenOrientation;

    void Awake()
    {
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        screenOrientation = Screen.orientation;
    }

    void Update()
    {
        if (Screen.width != screenWidth || Screen.height != screenHeight || Screen.orientation != screenOrientation)
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;
            screenOrientation = Screen.orientation;
            if (screenPropertiesChanged != null)
            {
                screenPropertiesChanged();
            }
        }
    }

    /// <summary>
    /// The build configuration names no affiliate token, so the link is the url itself.
    /// </summary>
    public string MakeAffiliateLink(string url)
    {
        return url;
    }

    /// <summary>
    /// The store's rating prompt can't be had on this machine: where the build configuration
    /// supports rating (or when forced) the request is logged.
    /// </summary>
    public void AskToRateApp(bool force)
    {
        if (force || buildConfiguration.ratingSupported)
        {
            Debug.Log("GameEngine: ask to rate app at " + buildConfiguration.appStoreURL);
        }
    }
}
