using UnityEngine;

/// <summary>
/// The character model of a Stick: its body parts (recorded for the replay) and its right hand,
/// which the Stick places from its pose and where a held ball sits.
/// </summary>
public class AnimatedCharacter : MonoBehaviour
{
	public Transform[] ragdollBodyParts;
	public Transform transformRightHand;
}
