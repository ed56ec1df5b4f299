using UnityEngine;

/// <summary>
/// One stadium. Game picks the one whose no matches the mode (1 normal, 2 graveyard): its court
/// sprite (on this object) is cut into tiles, its FieldObjects (baskets and the rest, kept outside
/// this object) are shown, and its camera, if any, becomes the main camera.
/// </summary>
public class Location : MonoBehaviour
{
	public int no;
	public GameObject FieldObjects;
	public GameObject BasketLeft;
	public GameObject BasketRight;
	public Camera camera;
}
