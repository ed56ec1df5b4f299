using UnityEngine;

/// <summary>
/// The platform the game runs on, from the engine's platform and the build configuration.
/// </summary>
public class GameEngineDevice : GameEngineSingleton<GameEngineDevice>
{
    public enum Platform
    {
        Unknown,
        iOS,
        Android,
        Amazon,
        WSA,
        WebGL,
        MacOS,
        Windows,
        Linux,
        XboxOne,
    }

    /// <summary>
    /// An Android player built for the Amazon target counts as Amazon.
    /// </summary>
    public Platform platform
    {
        get
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return GameEngine.buildConfiguration.buildTarget == GameEngineBuildConfiguration.ZendatorBuildTarget.Amazon ? Platform.Amazon : Platform.Android;
                case RuntimePlatform.IPhonePlayer:
                    return Platform.iOS;
                case RuntimePlatform.WSAPlayerX86:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerARM:
                    return Platform.WSA;
                case RuntimePlatform.WebGLPlayer:
                    return Platform.WebGL;
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return Platform.MacOS;
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return Platform.Windows;
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.LinuxEditor:
                    return Platform.Linux;
                case RuntimePlatform.XboxOne:
                    return Platform.XboxOne;
                default:
                    return Platform.Unknown;
            }
        }
    }

    /// <summary>
    /// The platform's name in lower case, as the remote file names use it ("amazon", "macos").
    /// </summary>
    public string platformName
    {
        get
        {
            return platform.ToString().ToLowerInvariant();
        }
    }

    /// <summary>
    /// An Android player whose build configuration defines ANDROID_TV.
    /// </summary>
    public bool IsAndroidTV()
    {
        return Application.platform == RuntimePlatform.Android && GameEngine.buildConfiguration.buildDefines != null && GameEngine.buildConfiguration.buildDefines.Contains("ANDROID_TV");
    }
}
