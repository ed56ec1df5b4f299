/// <summary>
/// Values of the Animator integer parameter that IdleStateMachineBehaviour sets. The random idles
/// use 0..states.Length-1, so the two named poses sit above them.
/// </summary>
public enum TypeState
{
	holdingBasketball = 10,
	idleDefending = 11,
}
