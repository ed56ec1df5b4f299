using UnityEngine;

/// <summary>
/// One component of type T for the whole game. Instance finds the one in the scene or creates it:
/// from the Resources prefab named after T when T carries [PrefabAttribute], else on a new
/// GameObject; one it creates is kept across scene loads. A destroyed instance counts as none, so
/// the next access creates another.
/// </summary>
public class GameEngineSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            if (instance == null)
            {
                if (System.Attribute.IsDefined(typeof(T), typeof(PrefabAttribute)))
                {
                    GameObject clone = (GameObject)Instantiate(Resources.Load(typeof(T).Name));
                    instance = clone.GetComponent<T>();
                }
                else
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                // Created here, it lasts for the whole game, across scene loads.
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    /// <summary>
    /// Creates the instance now rather than on first use.
    /// </summary>
    public static void Initialize()
    {
        T created = Instance;
    }
}
