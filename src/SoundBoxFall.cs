/*
 * Raises HomeEventManager.BoxFallEvent whenever its animator state is entered.
 */
using UnityEngine;

public class SoundBoxFall : StateMachineBehaviour 
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		HomeEventManager.BoxFallEvent();
	}
}
