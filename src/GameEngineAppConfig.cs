/*
 * Loads a property-list config from a per-platform location and shares it with the rest of the
 * engine. Awake builds the address and calls CheckForDownload, which skips the request if no
 * address is set, a request is running, or a download succeeded less than an hour ago. Otherwise
 * it stamps the stored time and starts the DownloadAppConfig coroutine. On success
 * AppConfigDownloaded parses the text into a new appConfig, tells storage, then raises the private
 * event and the public event. The isDownloading flag is shared state that blocks overlapping
 * requests until the coroutine finishes.
 */
using UnityEngine;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System;

[PrefabAttribute]
public class GameEngineAppConfig : GameEngineSingleton<GameEngineAppConfig>
{
#pragma warning disable 0067
    /// <summary>
    /// Parameterless callback used by both the private and the public download event.
    /// </summary>
    public delegate void AppConfigDownloadedDelegate();
    /// <summary>
    /// Raised after each successful download, after the private _appConfigDownloadedEvent.
    /// </summary>
    public static event AppConfigDownloadedDelegate appConfigDownloadedEvent;
#pragma warning restore 0067
    private static event AppConfigDownloadedDelegate _appConfigDownloadedEvent;

    /// <summary>
    /// Location of the config set in Awake; while null, CheckForDownload returns without doing
    /// anything.
    /// </summary>
    public string appConfigFile;
    public GameEnginePropertyList appConfig;
    /// <summary>
    /// Set only after a successful download; while false, CheckForDownload ignores the one-hour
    /// wait.
    /// </summary>
    public bool hasDownloaded;
    /// <summary>
    /// Held true from the start of a request until the coroutine ends, on success or failure, so
    /// calls in between return early.
    /// </summary>
    public bool isDownloading;

    IEnumerator DownloadAppConfig()
    {
        // Start a download of the given URL
        WWW www = new WWW(appConfigFile);

        // Wait for download to complete
        yield return www;

        // An empty or null error string counts as success; any other text is logged to analytics
        // and the console, and appConfig is left as it was.
        if (string.IsNullOrEmpty(www.error))
        {
            AppConfigDownloaded(www);
        }
        else
        {
            GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Appconfig Failed", new Dictionary<string, object>() { { "Reason", www.error } });
            UnityEngine.Debug.Log("GameEngineAppConfig: Failed to download appconfig, " + www.error);
        }

        // Cleared on both paths so the next CheckForDownload can start a new request.
        isDownloading = false;
    }

    public void CheckForDownload(string reason)
    {
        if (appConfigFile == null)
        {
            return;
        }
        else if (isDownloading == true)
        {
            return;
        }

        // check if time and intervals are correct
        if (hasDownloaded == true)
        {
            DateTime lastDownloadDate = GameEngineSingleton<GameEngineStorage>.Instance.plist.getDate("AppConfigLastDownloadDate", DateTime.MinValue);
            if (lastDownloadDate == DateTime.MinValue)
            {
                lastDownloadDate = DateTime.MinValue;
                GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("AppConfigLastDownloadDate", lastDownloadDate);
            }

            // Waits one hour between downloads: last stamp 10:00 and now 10:30 gives 1800 seconds,
            // under 3600, so it returns; at 11:05 it downloads.
            if (DateTime.Now.Subtract(lastDownloadDate).TotalSeconds < 3600d)
            {
                UnityEngine.Debug.Log("GameEngineAppConfig: don't downloaded appconfig, too early");
                return;
            }
        }

        // set up the download
        isDownloading = true;
        UnityEngine.Debug.Log("GameEngineAppConfig: downloading appconfig....");
        // The time is stored before the request finishes, so a failed request still moves the
        // stamp; because hasDownloaded stays false after a failure, the next call is not held back
        // by it.
        GameEngineSingleton<GameEngineStorage>.Instance.plist.setDate("AppConfigLastDownloadDate", DateTime.Now);
        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Appconfig Download", new Dictionary<string, object>() { { "Reason", reason } });
        // Started by method name, so renaming the coroutine DownloadAppConfig would stop it from
        // running.
        StartCoroutine("DownloadAppConfig");
    }

    void Awake()
    {
        // create config
        appConfig = new GameEnginePropertyList();

        // build filename
        if (GameEngineSingleton<GameEngineDevice>.Instance.platform == GameEngineDevice.Platform.Android)
        {
            // On Android the config is read from the app's streaming assets through the same WWW
            // request, not from the bucket.
            appConfigFile = UnityEngine.Application.streamingAssetsPath + "/appconfig.txt";
        }
        else if (GameEngineSingleton<GameEngineDevice>.Instance.platform == GameEngineDevice.Platform.Amazon)
        {
            appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
        }
        else if (GameEngineSingleton<GameEngineDevice>.Instance.platform == GameEngineDevice.Platform.WSA)
        {
            appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".windows.plist";
        }
        else if (GameEngineSingleton<GameEngineDevice>.Instance.platform == GameEngineDevice.Platform.WebGL)
        {
            appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".webgl.plist";
            // WebGL returns here, so the address is set but nothing is logged and no download
            // starts at Awake.
            return;
        }
        else if (GameEngineSingleton<GameEngineDevice>.Instance.platform == GameEngineDevice.Platform.MacOS)
        {
            appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + "." + GameEngineSingleton<GameEngineDevice>.Instance.platformName + ".plist";
        }
        else if (GameEngineSingleton<GameEngineDevice>.Instance.platform == GameEngineDevice.Platform.XboxOne)
        {
            appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".xboxone.plist";
        }
        else
        {
            // Any platform without its own branch gets the address with no platform suffix.
            appConfigFile = "https://" + GameEngine.buildConfiguration.appConfigBucket + ".s3.amazonaws.com/appconfig_v" + GameEngine.buildConfiguration.appConfigVersion + ".plist";
        }
        UnityEngine.Debug.Log("GameEngineAppConfig: appconfig file located at '" + appConfigFile + "'");

        // download appconfig
        CheckForDownload("App Start");
    }

    void Start()
    {
    }

    private void AppConfigDownloaded(WWW www)
    {
        // Set before parsing, so the one-hour wait applies even if the text does not parse into
        // useful data.
        hasDownloaded = true;
        UnityEngine.Debug.Log("GameEngineAppConfig: appconfig file downloaded successfully");

        // load file
        appConfig = new GameEnginePropertyList();
        // A fresh list replaces the old one, so code that kept the old appConfig reference keeps
        // the old values.
        appConfig.LoadFromString(www.text);

        // notify storage
        GameEngineSingleton<GameEngineStorage>.Instance.OnAppConfigDownloaded();

        // send message
        if (_appConfigDownloadedEvent != null)
        {
            _appConfigDownloadedEvent();
        }
        appConfigDownloadedEvent?.Invoke();

        GameEngineSingleton<GameEngineAnalytics>.Instance.LogEvent("Appconfig Success");
    }
}
