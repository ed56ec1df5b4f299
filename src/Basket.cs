using UnityEngine;

/// <summary>
/// One basket of a stadium; basketTop is its ring and board part, which the replay records.
/// </summary>
public class Basket : MonoBehaviour
{
	public GameObject basketTop;
}
