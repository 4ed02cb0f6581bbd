/*
 * Animator state behaviour with an empty state-enter hook; it does nothing.
 */
using UnityEngine;

public class AllowToSwipe : StateMachineBehaviour
{
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
    }
}
