/*
 * Animator state behaviours that call Method by SendMessageUpwards on the animator's object and
 * its parents: one fires when the state exits, the other once normalized time reaches Time.
 */
using UnityEngine;

public class AnimatorEventOnExit : StateMachineBehaviour 
{
	public string Method;

	public override void OnStateExit(Animator animator,AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SendMessageUpwards(Method);
	}
}

public class AnimatorEventOnTime : StateMachineBehaviour 
{
	public string Method;
	public float Time;

	public override void OnStateUpdate(Animator animator,AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (stateInfo.normalizedTime >= Time && Time != -1)
		{
			animator.SendMessageUpwards(Method);
			// Setting Time to -1 marks this behaviour as fired, so it never sends again.
			Time = -1;
		}
	}
}
