/*
 * Serializable record of one build's settings: target, versions, store metadata, config bucket,
 * products, platform keys, icons and feature switches. Most feature flags are private serialized
 * fields exposed through properties, and several getters also return false when the device reports
 * Android TV. Copy moves a subset of the fields from another configuration, reading the flags
 * through those getters.
 */
using UnityEngine;
using System;

[Serializable]
public class GameEngineBuildConfiguration
{
    /// <summary>
    /// No explicit values, so the members are numbered 0 to 5 in the order listed; Unity stores
    /// enum fields as these numbers, so reordering changes saved targets.
    /// </summary>
    public enum ZendatorBuildTarget
    {
        Android,
        Amazon,
        iOS,
        MacOS,
        Windows10,
        XboxOne,
    }

    [Header("Build Target")]
    public string configurationName = "New configuration";
    public ZendatorBuildTarget buildTarget;
    public string buildDefines;

    [Header("Version")]
    public string gameVersion = "0.0.0";
    public string gameVersionMultiplayerBase = "0.0.0";
    [Header("Metadata")]
    public string appName;
    public string appDisplayName;
    public string appStoreID;
    public string appStoreURL;
    public string bundleID;
    public string bundleVersionCode;

    [Header("AppConfig")]
    public string appConfigBucket;
    public string appConfigVersion;

    [Header("In App Products")]
    public GameEngineInAppProductDefinition[] inAppProducts;
    public GameEngineInAppObfuscator obfuscator;

    [Header("Game Center")]
    public string[] leaderboards;
    public string[] achievements;

    [Header("Cloud Storage")]
    public bool enableCloudStorage = false;

    [Header("Permissions")]
    public string permissionPhotoLibraryUsage;
    public string permissionCameraUsage;
    public string permissionMicrophoneUsage;
    public string permissionBluetoothUsage;

    [Header("References")]
    public string googleAnalyticsTrackingID;
    public string unityID;

    /// <summary>
    /// Hidden from the inspector but, being public, still serialized with the configuration.
    /// </summary>
    [HideInInspector]
    public string amazon_gameCircleApiKey;

    [HideInInspector]
    public string android_googleLicenseKey;
    [HideInInspector]
    public string android_googlePlayServicesId;

    [HideInInspector]
    public string macos_appStoreCategory;
    [HideInInspector]
    public bool macos_signApplication;

    [HideInInspector]
    public string xboxone_titleId;
    [HideInInspector]
    public string xboxone_scId;
    [HideInInspector]
    public string xboxone_sandboxId;
    [HideInInspector]
    public string xboxone_presenceId;

    [Header("Icons")]
    public Texture2D[] iconTextures;

    [Header("Features")]
    [SerializeField]
    private bool IsMoreGamesSupported;
    public bool moreGamesSupported
    {
        // Setters store the value as given, so on Android TV reading back a flag set to true still
        // returns false.
        get { return GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() == false && IsMoreGamesSupported; }
        set { IsMoreGamesSupported = value; }
    }
    [SerializeField]
    private bool IsInAppSupported;
    public bool inAppSupported
    {
        get { return IsInAppSupported; }
        set { IsInAppSupported = value; }
    }
    [SerializeField]
    private bool IsTouchSupported;
    public bool touchSupported
    {
        get { return GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() == false && IsTouchSupported; }
        set { IsTouchSupported = value; }
    }
    [SerializeField]
    private bool IsMouseSupported;
    public bool mouseSupported
    {
        get { return GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() == false && IsMouseSupported; }
        set { IsMouseSupported = value; }
    }
    [SerializeField]
    private bool IsKeyboardSupported;
    public bool keyboardSupported
    {
        get { return GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() == false && IsKeyboardSupported; }
        set { IsKeyboardSupported = value; }
    }
    [SerializeField]
    private bool IsPatchDownloadSupported;
    public bool supportsPatchDownload
    {
        get { return IsPatchDownloadSupported; }
        set { IsPatchDownloadSupported = value; }
    }
    [SerializeField]
    private bool IsVideoSupported;
    public bool videosSupported
    {
        get { return GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() == false && IsVideoSupported; }
        set { IsVideoSupported = value; }
    }
    [SerializeField]
    private bool IsRatingSupported;
    public bool ratingSupported
    {
        get { return GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() == false && IsRatingSupported; }
        set { IsRatingSupported = value; }
    }
    [SerializeField]
    private bool IsLeaderboardSupported;
    public bool leaderboardsSupported
    {
        get { return GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() == false && IsLeaderboardSupported; }
        set { IsLeaderboardSupported = value; }
    }
    [SerializeField]
    private bool IsAchievementSupported;
    public bool achievementsSupported
    {
        get { return IsAchievementSupported; }
        set { IsAchievementSupported = value; }
    }
    [SerializeField]
    private bool IsShareSupported;
    public bool isShareSupported
    {
        get { return GameEngineSingleton<GameEngineDevice>.Instance.IsAndroidTV() == false && IsShareSupported; }
        set { IsShareSupported = value; }
    }
    [SerializeField]
    private bool IsAudioSettingSupported;
    public bool audioSettingSupported
    {
        get { return IsAudioSettingSupported; }
        set { IsAudioSettingSupported = value; }
    }
    [SerializeField]
    private bool IsEveryplayRecodingSupported;
    public bool everyplayRecordingSupported
    {
        get { return IsEveryplayRecodingSupported; }
        set { IsEveryplayRecodingSupported = value; }
    }

    [Header("Game specific")]
    public GameConfiguration gameConfiguration;

    /// <summary>
    /// Copies only some fields; build defines, products, leaderboards, achievements, cloud storage,
    /// permissions, platform keys, icons, the share, audio-setting and recording flags, and the
    /// game configuration are left unchanged. The flags go through the getters, so on Android TV a
    /// stored true for touch is copied as false.
    /// </summary>
    public void Copy(GameEngineBuildConfiguration from)
    {
        configurationName = from.configurationName;
        buildTarget = from.buildTarget;

        appName = from.appName;
        appDisplayName = from.appDisplayName;
        appStoreID = from.appStoreID;
        appStoreURL = from.appStoreURL;
        bundleID = from.bundleID;
        gameVersion = from.gameVersion;
        gameVersionMultiplayerBase = from.gameVersionMultiplayerBase;

        appConfigBucket = from.appConfigBucket;
        appConfigVersion = from.appConfigVersion;
        googleAnalyticsTrackingID = from.googleAnalyticsTrackingID;

        moreGamesSupported = from.moreGamesSupported;
        inAppSupported = from.inAppSupported;
        touchSupported = from.touchSupported;
        mouseSupported = from.mouseSupported;
        keyboardSupported = from.keyboardSupported;
        supportsPatchDownload = from.supportsPatchDownload;
        videosSupported = from.videosSupported;
        ratingSupported = from.ratingSupported;
        leaderboardsSupported = from.leaderboardsSupported;
        achievementsSupported = from.achievementsSupported;
        bundleVersionCode = from.bundleVersionCode;
        unityID = from.unityID;
    }
}
