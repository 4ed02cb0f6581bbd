/*
 * Raises HomeEventManager.BoingEvent when its animator state is entered, then again each time at
 * least playRate seconds pass during that state's updates.
 */
using UnityEngine;

public class BarProgressSound : StateMachineBehaviour {

	public float playRate;
	private float lastTime;
	public bool hurrayAtTheEnd;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		HomeEventManager.BoingEvent();
		lastTime = Time.time;
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		if (Time.time - lastTime >= playRate)
		{
			lastTime = Time.time;
			HomeEventManager.BoingEvent();			
		}
	}
}
