using UnityEngine;

public class IdleStateMachineBehaviour : StateMachineBehaviour {
	public string parameterName;
	public int[] states;

	/// <summary>
	/// Holding the ball takes priority over defending. Otherwise the state at a random index from
	/// 0 to states.Length - 1 is chosen, since the int Random.Range excludes its upper bound.
	/// </summary>
	public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash) {
		Stick s = animator.GetComponent<Stick>();
		if (s != null && s.holdingBall) {
			animator.SetInteger(parameterName, (int)TypeState.holdingBasketball);
		} else if (s != null && s.active && s.IsDefending()) {
			animator.SetInteger(parameterName, (int)TypeState.idleDefending);
		} else {
			animator.SetInteger(parameterName, states[Random.Range(0, states.Length)]);
		}
	}
}
