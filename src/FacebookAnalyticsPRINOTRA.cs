/*
 * Sends Facebook app events for the first finished game, tutorial completion, division-ups and
 * purchases. While enabled, the component subscribes the static handlers to the onboarding,
 * tutorial and analytics events; Purchased is called directly. Every method returns without
 * logging when the Facebook SDK isn't initialized, so such events are dropped.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookAnalyticsPRINOTRA : MonoBehaviour {	
	void OnEnable(){
		// The casts turn the static methods into delegates of each event's handler type.
		OnboardingEventManager.FirstGameFinished += (OnboardingEventManager.FirstGameFinishedHandler)FirstGameFinished;
		TutorialEventManager.TutorialEnded += (TutorialEventManager.TutorialStartHandler)TutorialFinished;
		AnalyticOthersEventManager.DivisionUp += (AnalyticOthersEventManager.AchivementHandler)DivisionUp;

	}
	void OnDisable(){
		OnboardingEventManager.FirstGameFinished -= (OnboardingEventManager.FirstGameFinishedHandler)FirstGameFinished;
		TutorialEventManager.TutorialEnded -= (TutorialEventManager.TutorialStartHandler)TutorialFinished;
		AnalyticOthersEventManager.DivisionUp -= (AnalyticOthersEventManager.AchivementHandler)DivisionUp;

	}

	public static void Purchased(float precio, string currency)
	{
		if(FB.IsInitialized)
		{
			FB.LogPurchase(precio,currency);
		}
	}
	public static void FirstGameFinished()
	{

		if (!FB.IsInitialized)
			return;

        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic["first_game_finished"] = 1f;
        FB.LogAppEvent("UnlockedAchievement", 1f, dic);

    }



    public static void DivisionUp(int division, int level)
		{
		if (!FB.IsInitialized)
			return;
		Dictionary<string, object> dic = new Dictionary<string, object>();
        // The division goes into the parameter name, e.g. division 3 logs "division_up_3"; level
        // isn't sent.
        dic["division_up_"+division] = 1f;
        FB.LogAppEvent("AchievedLevel", 1f, dic);
    }

    public static void TutorialFinished()
		{
			if(FB.IsInitialized)
			{
            FB.LogAppEvent("CompletedTutorial", 1f);
        }
	}
}
