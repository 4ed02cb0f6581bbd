/*
 * Subscribes to EventManager.OpenBox while enabled; for a non-empty reward list it activates the
 * BoxOpenAnimation holder and initialises it with the rewards and box type.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoxOpenListener : MonoBehaviour 
{
	public BoxOpenAnimation holder;

	void OnEnable()
    {
        EventManager.OpenBox += StartAnimation;
    }

    void OnDisable()
    {
        EventManager.OpenBox -= StartAnimation;
    }

    public void StartAnimation(List<RewardBase> rewards, BoxType rarity)
    {
    	if (rewards.Count > 0)
    	{
    		holder.gameObject.SetActive(true);
    		holder.Init(rewards, rarity);	
    	}
    }
}
