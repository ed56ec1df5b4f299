using UnityEngine;

/// <summary>
/// The coach's dialog of the tutorial and the hints: a Dialog with the OK button only.
/// </summary>
public class DialogTutor : Dialog
{
}
