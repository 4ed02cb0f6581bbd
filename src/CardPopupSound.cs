/*
 * Raises HomeEventManager.NewCardEvent each time its animator state is entered.
 */
using UnityEngine;

public class CardPopupSound : StateMachineBehaviour 
{
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		HomeEventManager.NewCardEvent();
	}
}
