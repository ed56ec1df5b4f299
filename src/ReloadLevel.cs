/*
 * Declares an empty component; it has no fields or behavior.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ReloadLevel : MonoBehaviour
{
}
