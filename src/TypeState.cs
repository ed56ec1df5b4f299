/// <summary>
/// Values of the Animator integer parameter that IdleStateMachineBehaviour sets. The random idles
/// use the values of its states array, so the two named poses sit above them.
/// </summary>
public enum TypeState
{
	holdingBasketball = 10,
	idleDefending = 11,
}
