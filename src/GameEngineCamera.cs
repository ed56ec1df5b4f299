using UnityEngine;

[PrefabAttribute]
public class GameEngineCamera : GameEngineSingleton<GameEngineCamera>
{
    public float designTimeVerticalFieldOfView = 60.0f;
    public int designTimeWidth = 1136;
    public int designTimeHeight = 640;

    private float hFOVInRads;

    public void Awake()
    {

    }

    /// <summary>
    /// Keeps the horizontal field of view of the design resolution and changes the vertical one to
    /// fit the screen. With 60 degrees at 1136x640, a 4:3 screen gets about 73.7 degrees
    /// vertically.
    /// </summary>
    public void UpdateCameraFOV_VerticalMinus(Camera camera = null)
    {
        // aspect ratio the vertical field of view was designed for
        float aspectRatio = (float)designTimeWidth / (float)designTimeHeight;

        // convert the given v FoV into radians
        float vFOVInRads = designTimeVerticalFieldOfView * Mathf.Deg2Rad;

        // use original v FoV with given aspect ratio and trig to get horizontal fov.
        hFOVInRads = 2.0f * Mathf.Atan(Mathf.Tan(vFOVInRads / 2.0f) * aspectRatio);

        // get new aspect ratio from screen resolution
        aspectRatio = (float)Screen.width / (float)Screen.height;

        // now use the original horz fov and the new aspect ratio to get a new vertfov
        float vFOVInRadsNew = 2.0f * Mathf.Atan(Mathf.Tan(hFOVInRads / 2.0f) / aspectRatio);

        UnityEngine.Debug.Log("GameEngineCamera: Screen resolution change. Recomputing aspect ratio (" + aspectRatio + ") and field of view (" + vFOVInRadsNew * Mathf.Rad2Deg + ")");
        UnityEngine.Debug.Log("GameEngineCamera: Orientation " + Screen.orientation + " w/h: " + Screen.width + "/" + Screen.height);

        // if no camera given, apply to all
        if (camera == null)
        {
            // With no camera given, every active camera in the scene receives the same field of
            // view.
            UnityEngine.Object[] cameras = GameObject.FindObjectsOfType(typeof(Camera));
            foreach (Camera itrCam in cameras)
            {
                itrCam.fieldOfView = vFOVInRadsNew * Mathf.Rad2Deg;
            }
        }
        else
        {
            camera.fieldOfView = vFOVInRadsNew * Mathf.Rad2Deg;
        }
    }
}
