/*
 * Raises HomeEventManager.BoxOpenEvent whenever its animator state is entered.
 */
using UnityEngine;

public class SoundBoxOpen : StateMachineBehaviour 
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		HomeEventManager.BoxOpenEvent();
	}
}
