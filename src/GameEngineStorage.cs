using UnityEngine;
using System.IO;

/// <summary>
/// The player's stored values: one property list, loaded at start from the persistent data folder
/// and written back by Save.
/// </summary>
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage>
{
    public enum InstallType
    {
        FREE,
        PAID,
    }

    public delegate void ResetStorageDelegate(GameEnginePropertyList plist, GameEnginePropertyList old);
    /// <summary>
    /// Raised by ResetStorage with the new (empty) list and the old one, so handlers can carry
    /// values over.
    /// </summary>
    public static event ResetStorageDelegate onResetStorage;

    public const string storageFileName = "storage.plist";

    public GameEnginePropertyList plist;
    /// <summary>
    /// How the game was first installed, kept from the first start on.
    /// </summary>
    public InstallType appFirstInstallType;

    void Awake()
    {
        plist = new GameEnginePropertyList();
        plist.LoadFromFile(GetAbsoluteExistingStoragePath(storageFileName), null);
        // Billing answers unpaid here, so a first start counts as a free install.
        appFirstInstallType = (InstallType)plist.getInt("AppFirstInstallType", (int)InstallType.FREE);
        plist.setInt("AppFirstInstallType", (int)appFirstInstallType);
    }

    public void Save()
    {
        plist.SaveToFile(GetAbsoluteStoragePath(storageFileName), null);
    }

    public void OnAppConfigDownloaded()
    {
        Save();
    }

    /// <summary>
    /// Starts a new, empty list, lets the handlers fill it from the old one, and saves it.
    /// </summary>
    public void ResetStorage()
    {
        GameEnginePropertyList old = plist;
        plist = new GameEnginePropertyList();
        if (onResetStorage != null)
        {
            onResetStorage(plist, old);
        }
        Save();
    }

    public static string GetAbsoluteStoragePath(string fileName)
    {
        return Path.Combine(Application.persistentDataPath, fileName);
    }

    /// <summary>
    /// The path of the stored file, or null when there is no such file.
    /// </summary>
    public static string GetAbsoluteExistingStoragePath(string fileName)
    {
        string path = GetAbsoluteStoragePath(fileName);
        return File.Exists(path) ? path : null;
    }
}
