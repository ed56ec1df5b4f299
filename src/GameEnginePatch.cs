/*
 * Keeps a property list of patch values. It loads the last cached copy at startup, then downloads
 * a fresh one when the build allows it. A successful download is parsed, cached to storage and
 * announced through an "ApplyPatch" message to the active GameObjects and through a static event.
 * The isDownloading and hasDownloaded flags let other code tell whether patch data is final.
 */
using System.Collections;
using UnityEngine;

// This script will patch the in memory plist file by downloading a new one from the web and applying it
public class GameEnginePatch : GameEngineSingleton<GameEnginePatch>
{
    /// <summary>
    /// Set true in Awake. It is cleared when a download succeeds or fails, or at once when
    /// downloads are not supported.
    /// </summary>
    public bool isDownloading = false;
    /// <summary>
    /// Stays false after a failed download.
    /// </summary>
    public bool hasDownloaded = false;
    public GameEnginePropertyList plist;
    string localCacheFileName = "patch_v1.plist";

    public delegate void PatchDownloadedDelegate();
    public static event PatchDownloadedDelegate patchDownloadedDelegate;

    // Downloads the property list from the web
    IEnumerator DownloadPatch()
    {
        string patchFile = "https://"+GameEngine.buildConfiguration.appConfigBucket+".s3.amazonaws.com/patch_v1.plist";
        // Adding the current time in seconds makes each request URL different, so caches cannot
        // return an old copy.
        patchFile += "?nocache=" + (System.DateTime.Now.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0))).TotalSeconds;
        WWW www = new WWW(patchFile);
        yield return www; 

        // On failure the plist loaded from the cache, or the empty one, stays in use.
        if (string.IsNullOrEmpty(www.error))
        {
            PatchDownloaded(www);
        }
        else
        {
            Debug.Log("Patch: Failed to download patch, " + www.error);
            isDownloading = false;
        }
    }

    void PatchDownloaded(WWW www)
    {
        plist = new GameEnginePropertyList();
        plist.LoadFromString(www.text);
        plist.SaveToFile(GameEngineStorage.GetAbsoluteStoragePath(localCacheFileName), "PATCH_CACHE_ENCRYPTION_KEY");
        isDownloading = false;
        hasDownloaded = true;

        // FindObjectsOfType returns only active objects, so inactive ones never get the ApplyPatch
        // message.
        GameObject[] gameObjects = FindObjectsOfType<GameObject>();
        foreach (GameObject gameObject in gameObjects)
        {
            gameObject.SendMessage("ApplyPatch", SendMessageOptions.DontRequireReceiver);
        }
        if (patchDownloadedDelegate != null)
        {
            patchDownloadedDelegate();
        }
    }

    // Use this for initialization
    void Awake()
    {
        isDownloading = true;
        plist = new GameEnginePropertyList();
        // If loading the cached file fails, a fresh empty list is used instead.
        if (!plist.LoadFromFile(GameEngineStorage.GetAbsoluteExistingStoragePath(localCacheFileName), "PATCH_CACHE_ENCRYPTION_KEY"))
        {
            plist = new GameEnginePropertyList();
        }

        if (GameEngine.buildConfiguration.supportsPatchDownload)
        {
            StartCoroutine("DownloadPatch");
        }
        else
        {
            // Without download support the cached data is treated as final straight away.
            isDownloading = false;
            hasDownloaded = true;
        }
    }
}
