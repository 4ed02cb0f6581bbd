/*
 * Forwards gameplay, shop, box, screen, tutorial and onboarding notifications to Google Analytics
 * as event, screen and transaction hits. OnEnable attaches a private handler to each static event
 * of the tutorial, onboarding and analytic event managers, and OnDisable detaches that same set.
 * Each handler can print to the console, then builds a hit from a category, action, optional
 * label, custom dimensions and metrics. Awake stores the GoogleAnalyticsV3 component in a static
 * field that every handler and the public static helpers use. Some handlers also keep one-time
 * onboarding flags in PlayerPrefs, and Start launches a coroutine that reports the 60- and
 * 180-second playtime milestones.
 */
using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Across the handlers each custom index keeps one meaning: dimension 1 is division, 2 is level, 3
/// is box type and 4 is stars. Metric 1 is coins won, 2 coins spent, 3 coins held, 5 player cards
/// won, 6 skill cards won, 7 cash won, 8 cash spent, 9 cash held, 10 stars won, 11 stars lost and
/// 12 experience won (or the bulk amount). Keep new hits on the same indexes so report columns stay
/// consistent.
/// </summary>
public class GoogleAnalyticsPRINOTRA : MonoBehaviour {
	
	/// <summary>
	/// Assigned in Awake. Because the field is static, the public static methods use whichever
	/// component the latest Awake stored. Until some instance has awakened, the field holds its
	/// default null.
	/// </summary>
	public static GoogleAnalyticsV3 googleAnalytics;
	public static string placement = String.Empty;
	/// <summary>
	/// Shared by every instance and by the static methods. It only controls the Debug.Log output;
	/// hits are sent whether or not it is set. A few static helpers never read it at all.
	/// </summary>
	public static bool log = false;
	
	/// <summary>
	/// Every += here has a matching -= in OnDisable. The events are static, so an attachment that
	/// is not removed keeps this instance referenced after it is disabled. Enabling the component
	/// again would then attach the handler a second time, and every hit would be sent twice.
	/// </summary>
	void OnEnable()
	{

		TutorialEventManager.TutorialStarted += OnTutorialBegin;
		TutorialEventManager.TutorialEnded += OnTutorialEnd;
		TutorialEventManager.TutorialSequenceStarted += OnStepsTutorial;
		TutorialEventManager.TutorialSequenceEnded += OnEndStepsTutorial;

		OnboardingEventManager.InitialCoins += OnInitialCoins;
		OnboardingEventManager.InitialCash += OnInitialCash;
		OnboardingEventManager.InitialCardsPlayers += OnInitialCardsPlayers;
		OnboardingEventManager.InitialCardsSkills += OnInitialCardsSkills;

		OnboardingEventManager.FBConnect += OnFBConnect;
		OnboardingEventManager.OpenFirstBox += OnOpenFirstBox;
		OnboardingEventManager.UnlockFirstBox += OnFirstBoxUnblock;
		OnboardingEventManager.Ingame60secs += OnIngame60secs;
		OnboardingEventManager.Ingame180secs += OnIngame180secs;

		OnboardingEventManager.FirstGameBegan += OnFirstGameBegan;
		OnboardingEventManager.FirstGameFinished += OnFirstGameFinished;

		OnboardingEventManager.GameTutorialResult += OnGameTutorialResult;

		OnboardingEventManager.FirstLogin += OnFirstLogin;
		OnboardingEventManager.Login += OnLogin;

		AnalyticGameEventManager.BeginGame += OnBeginGame;
		AnalyticGameEventManager.BeginGameWithBot += OnBeginGameWithBot;
		AnalyticGameEventManager.FinishGame += OnFinishGame;
		AnalyticGameEventManager.AbandonedGame += OnAbandonedGame;
		AnalyticGameEventManager.FinishGameDraw += OnFinishGameDraw;
		AnalyticGameEventManager.MovementTimeout += OnMovementTimeout;
		AnalyticGameEventManager.GameLostDesconexion += OnGameLostDesconexion;
		AnalyticGameEventManager.GameWonDesconexion += OnGameWonDesconexion;
		AnalyticGameEventManager.MatchwithChat += OnMatchwithChat;

		AnalyticScreensEventManager.Home += OnHome;
		AnalyticScreensEventManager.Board += OnBoard;
		AnalyticScreensEventManager.Lineup += OnLineup;
		AnalyticScreensEventManager.Store += OnStore;
		AnalyticScreensEventManager.Division += OnDivision;
		AnalyticScreensEventManager.DivisionInfo += OnDivisionInfo;
		AnalyticScreensEventManager.UserRegister += OnUserRegisterScreen;

		AnalyticBoxesEventManager.BoxWon += OnBoxWon;
		AnalyticBoxesEventManager.BoxBeginUnblock += OnBoxBeginUnblock;
		AnalyticBoxesEventManager.BoxUnblockbyCoins += OnBoxUnblockbyCoins;
		AnalyticBoxesEventManager.BoxOpened += OnBoxOpened;

		AnalyticShopEventManager.CashBought += OnCashBought;
		AnalyticShopEventManager.CardPlayerBought += OnCardPlayerBought;
		AnalyticShopEventManager.CardPlayerBulkBought += OnCardPlayerBulkBought;
		AnalyticShopEventManager.CardSkillBulkBought += OnCardSkillBulkBought;
		AnalyticShopEventManager.CardSkillBought += OnCardSkillBought;
		AnalyticShopEventManager.BoxBought += OnBoxBought;
		AnalyticShopEventManager.CoinsBought += OnCoinsBought;

		AnalyticOthersEventManager.IncreasePlayer += OnIncreasePlayer;
		AnalyticOthersEventManager.IncreaseSkill += OnIncreaseSkill;
		AnalyticOthersEventManager.DivisionUp += OnDivisionUp;
		AnalyticOthersEventManager.DivisionDown += OnDivisionDown;
		AnalyticOthersEventManager.UserLevelUp += OnUserLevelUp;
		AnalyticOthersEventManager.ShowScreenReview += OnShowScreenReview;
	}
	

	/// <summary>
	/// Must remove exactly the handlers added in OnEnable, one for one. Any line added to one
	/// method needs its counterpart in the other.
	/// </summary>
	void OnDisable()
	{
		TutorialEventManager.TutorialStarted -= OnTutorialBegin;
		TutorialEventManager.TutorialEnded -= OnTutorialEnd;
		TutorialEventManager.TutorialSequenceStarted -= OnStepsTutorial;
		TutorialEventManager.TutorialSequenceEnded -= OnEndStepsTutorial;
		
		OnboardingEventManager.InitialCoins -= OnInitialCoins;
		OnboardingEventManager.InitialCash -= OnInitialCash;
		OnboardingEventManager.InitialCardsPlayers -= OnInitialCardsPlayers;
		OnboardingEventManager.InitialCardsSkills -= OnInitialCardsSkills;
		
		OnboardingEventManager.FBConnect -= OnFBConnect;
		OnboardingEventManager.OpenFirstBox -= OnOpenFirstBox;
		OnboardingEventManager.UnlockFirstBox -= OnFirstBoxUnblock;
		OnboardingEventManager.Ingame60secs -= OnIngame60secs;
		OnboardingEventManager.Ingame180secs -= OnIngame180secs;
		
		OnboardingEventManager.FirstGameBegan -= OnFirstGameBegan;
		OnboardingEventManager.FirstGameFinished -= OnFirstGameFinished;
		
		OnboardingEventManager.GameTutorialResult -= OnGameTutorialResult;
		
		OnboardingEventManager.FirstLogin -= OnFirstLogin;
		OnboardingEventManager.Login -= OnLogin;
		
		AnalyticGameEventManager.BeginGame -= OnBeginGame;
		AnalyticGameEventManager.BeginGameWithBot -= OnBeginGameWithBot;
		AnalyticGameEventManager.FinishGame -= OnFinishGame;
		AnalyticGameEventManager.AbandonedGame -= OnAbandonedGame;
		AnalyticGameEventManager.FinishGameDraw -= OnFinishGameDraw;
		AnalyticGameEventManager.MovementTimeout -= OnMovementTimeout;
		AnalyticGameEventManager.GameLostDesconexion -= OnGameLostDesconexion;
		AnalyticGameEventManager.GameWonDesconexion -= OnGameWonDesconexion;
		AnalyticGameEventManager.MatchwithChat -= OnMatchwithChat;
		
		AnalyticScreensEventManager.Home -= OnHome;
		AnalyticScreensEventManager.Board -= OnBoard;
		AnalyticScreensEventManager.Lineup -= OnLineup;
		AnalyticScreensEventManager.Store -= OnStore;
		AnalyticScreensEventManager.Division -= OnDivision;
		AnalyticScreensEventManager.DivisionInfo -= OnDivisionInfo;
		AnalyticScreensEventManager.UserRegister -= OnUserRegisterScreen;
		
		AnalyticBoxesEventManager.BoxWon -= OnBoxWon;
		AnalyticBoxesEventManager.BoxBeginUnblock -= OnBoxBeginUnblock;
		AnalyticBoxesEventManager.BoxUnblockbyCoins -= OnBoxUnblockbyCoins;
		AnalyticBoxesEventManager.BoxOpened -= OnBoxOpened;
		
		AnalyticShopEventManager.CashBought -= OnCashBought;
		AnalyticShopEventManager.CardPlayerBought -= OnCardPlayerBought;
		AnalyticShopEventManager.CardPlayerBulkBought -= OnCardPlayerBulkBought;
		AnalyticShopEventManager.CardSkillBulkBought -= OnCardSkillBulkBought;
		AnalyticShopEventManager.CardSkillBought -= OnCardSkillBought;
		AnalyticShopEventManager.BoxBought -= OnBoxBought;
		AnalyticShopEventManager.CoinsBought -= OnCoinsBought;
		
		AnalyticOthersEventManager.IncreasePlayer -= OnIncreasePlayer;
		AnalyticOthersEventManager.IncreaseSkill -= OnIncreaseSkill;
		AnalyticOthersEventManager.DivisionUp -= OnDivisionUp;
		AnalyticOthersEventManager.DivisionDown -= OnDivisionDown;
		AnalyticOthersEventManager.UserLevelUp -= OnUserLevelUp;
		AnalyticOthersEventManager.ShowScreenReview -= OnShowScreenReview;
	}

	/// <summary>
	/// Unity calls Awake, then OnEnable, then Start. By the time the coroutine starts, the static
	/// Analytics field is set and the handlers are attached.
	/// </summary>
	void Start(){
		StartCoroutine(TimeCountRoutine());
	}

	/// <summary>
	/// Reports each playtime milestone once per install rather than once per launch, because the
	/// sent flags are read from and written to PlayerPrefs. Example: on the first launch, 60 is
	/// sent at about 61 seconds and the app is closed at 100 seconds. On the next launch sent60 is
	/// read back as 1, and only the 180 milestone goes out, at about 180 seconds into that launch.
	/// </summary>
	IEnumerator TimeCountRoutine(){
		
		bool stop = false;
		int sent180 = 0;
		// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install starts with both
		// milestones unsent. Any stored value other than 1 also counts as unsent.
		int sent60 = PlayerPrefs.GetInt("sent_60");
		sent180 = PlayerPrefs.GetInt("sent_180");

		while(stop == false){
			// The clock is checked once per second, so a milestone fires up to about a second
			// after its threshold.
			yield return new WaitForSeconds(1f);

			// Time.realtimeSinceStartup counts from the current app launch. The thresholds
			// therefore restart every launch, while the flags carry over between launches.
			if(Time.realtimeSinceStartup > 60f && sent60 != 1){
				Debug.Log("Seding 60");
				OnboardingEventManager.Ingame60secsEvent();
				sent60 = 1;
				// The flag is written right after the event is raised, so the milestone is not
				// sent again on later launches.
				PlayerPrefs.SetInt("sent_60",1);
			}

			if(Time.realtimeSinceStartup > 180f && sent180 != 1){
				OnboardingEventManager.Ingame180secsEvent();
				sent180 = 1;
				PlayerPrefs.SetInt("sent_180",1);
			}

			// Once both flags are 1 the loop ends and so does the coroutine. On a launch where
			// both flags were already stored, it still waits one second before this check stops
			// it.
			if(sent60 == 1 && sent180 == 1){
				stop = true;
			}
		}

	}

	#region Improve Cards Events
	/// <summary>
	/// The label is the card level as text. Metric 8 carries cash spent and metric 12 carries
	/// experience gained, and the event value is always 0. OnIncreaseSkill below sends the same
	/// shape under the action Increase_Skill.
	/// </summary>
	void OnIncreasePlayer(int Level_Player_Number, int Division_Number, int Level_Number, int Cash_Lost_Number, int Experience_Won_Number){
		if(log){
			Debug.Log("On Increase Player");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Cards")
		                          .SetEventAction ("Increase_Player")
		                          .SetEventLabel (Level_Player_Number.ToString ())
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomMetric (8, Cash_Lost_Number.ToString ())
		                          .SetCustomMetric (12, Experience_Won_Number.ToString ())
		                          .SetEventValue (0));
	}
	
	
	void OnIncreaseSkill(int Level_Skill_Number, int Division_Number, int Level_Number, int Cash_Lost_Number, int Experience_Won_Number){
		if(log){
			Debug.Log("On Increase Skill");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Cards")
		                          .SetEventAction ("Increase_Skill")
		                          .SetEventLabel (Level_Skill_Number.ToString ())
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomMetric (8, Cash_Lost_Number.ToString ())
		                          .SetCustomMetric (12, Experience_Won_Number.ToString ())
		                          .SetEventValue (0));
	}
	#endregion
	
	#region Achivements
	/// <summary>
	/// Sends the Analytics hit first, then passes the new division to Tellevik.TrackAction.
	/// Divisions 1 to 8 map to their own action. Any other number, including 0, negatives or 9 and
	/// above, falls to the default and is tracked as DIVISION_UP_8.
	/// </summary>
	void OnDivisionUp(int Division_Number, int Level_Number){
		if(log){
			Debug.Log("Division up");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Achivements")
		                          .SetEventAction ("Division_up")
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetEventValue (0));
		
		// Any exception from the tracking call is caught and only printed. It therefore never
		// propagates back to whatever raised DivisionUp, and the Analytics hit has already been
		// sent by then.
		try{
			switch(Division_Number){
				case 1: Tellevik.TrackAction(Tellevik.ACTION.DIVISION_UP_1);break;
				case 2: Tellevik.TrackAction(Tellevik.ACTION.DIVISION_UP_2);break;
				case 3: Tellevik.TrackAction(Tellevik.ACTION.DIVISION_UP_3);break;
				case 4: Tellevik.TrackAction(Tellevik.ACTION.DIVISION_UP_4);break;
				case 5: Tellevik.TrackAction(Tellevik.ACTION.DIVISION_UP_5);break;
				case 6: Tellevik.TrackAction(Tellevik.ACTION.DIVISION_UP_6);break;
				case 7: Tellevik.TrackAction(Tellevik.ACTION.DIVISION_UP_7);break;
				case 8: Tellevik.TrackAction(Tellevik.ACTION.DIVISION_UP_8);break;
				default:Tellevik.TrackAction(Tellevik.ACTION.DIVISION_UP_8);break;
			}
		}catch(System.Exception error){
			Debug.Log("Error tellevik: "+error.ToString());
		}

	}
	
	/// <summary>
	/// Same category and dimensions as Division_up, but with no tracking call.
	/// </summary>
	void OnDivisionDown(int Division_Number, int Level_Number){
		if(log){
			Debug.Log("Division down");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Achivements")
		                          .SetEventAction ("Division_down")
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetEventValue (0));
	}

	/// <summary>
	/// Uses the category string "Achivements", spelled exactly as in the division handlers. The
	/// season helpers near the end use "Achievements", so the two sets of hits land in different
	/// categories.
	/// </summary>
	void OnUserLevelUp(int Division_Number, int Level_Number){
		if(log){
			Debug.Log("Level up");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Achivements")
		                          .SetEventAction ("Level_up")
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetEventValue (0));
	}
	#endregion
	
	#region Reviews
	/// <summary>
	/// Reports that the review prompt was shown, tagged with the user's division and level.
	/// </summary>
	void OnShowScreenReview(int Division_Number, int Level_Number){
		if(log){
			Debug.Log("Show Screen Review");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Reviews")
		                          .SetEventAction ("Show_Screen_Review")
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetEventValue (0));
	}
	#endregion
	
	#region Shop
	/// <summary>
	/// Records an exchange: metric 2 carries the coins paid and metric 7 the cash received.
	/// </summary>
	void OnCashBought(int Division_Number, int Level_Number, int Coins_Lost_Number, int Cash_Won_Number){
		if(log){
			Debug.Log("Cash Bought");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Shop")
		                          .SetEventAction ("Cash_Bought")
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomMetric (2, Coins_Lost_Number.ToString ())
		                          .SetCustomMetric (7, Cash_Won_Number.ToString ())
		                          .SetEventValue (0));
	}
	
	/// <summary>
	/// Same shape as the card-increase hits: metric 8 is cash spent and metric 12 is experience
	/// gained.
	/// </summary>
	void OnCardPlayerBought(int Division_Number, int Level_Number,int Cash_Lost_Number, int Experience_Won_Number){
		if(log){
			Debug.Log("On Card Player Bought");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Shop")
		                          .SetEventAction ("Card_Player_Bought")
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomMetric (8, Cash_Lost_Number.ToString ())
		                          .SetCustomMetric (12, Experience_Won_Number.ToString ())
		                          .SetEventValue (0));
	}
	
	/// <summary>
	/// Puts the number of cards bought into metric 12, the slot that single-card purchases use for
	/// experience. OnCardSkillBulkBought does the same for skill cards.
	/// </summary>
	void OnCardPlayerBulkBought(int Division_Number, int Level_Number,int Cash_Lost_Number, int amount){
		if(log){
			Debug.Log("On Card Player Bought");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Shop")
		                          .SetEventAction ("Card_Player_Bulk_Bought")
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomMetric (8, Cash_Lost_Number.ToString ())
		                          .SetCustomMetric (12, amount.ToString ())
		                          .SetEventValue (0));
	}

	void OnCardSkillBulkBought(int Division_Number, int Level_Number,int Cash_Lost_Number, int amount){
		if(log){
			Debug.Log("On Card Player Bought");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Shop")
		                          .SetEventAction ("Card_Skill_Bulk_Bought")
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomMetric (8, Cash_Lost_Number.ToString ())
		                          .SetCustomMetric (12, amount.ToString ())
		                          .SetEventValue (0));
	}

	void OnCardSkillBought(int Division_Number, int Level_Number,int Cash_Lost_Number, int Experience_Won_Number){
		if(log){
			Debug.Log("On Card Player Bought");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Shop")
		                          .SetEventAction ("Card_Skill_Bought")
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomMetric (8, Cash_Lost_Number.ToString ())
		                          .SetCustomMetric (12, Experience_Won_Number.ToString ())
		                          .SetEventValue (0));
	}
	
	/// <summary>
	/// The box type is sent twice, as the event label and as dimension 3. Metric 2 carries the
	/// coins paid.
	/// </summary>
	void OnBoxBought(int Division_Number, int Level_Number, int Typologie_Box, int Coins_Lost_Number){
		if(log){
			Debug.Log("Box Bought");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Shop")
		                          .SetEventAction ("Box_Bought")
		                          .SetEventLabel (Typologie_Box.ToString ())
		                          .SetCustomDimension (1,Division_Number.ToString ())
		                          .SetCustomDimension (2,Level_Number.ToString ())
		                          .SetCustomDimension (3,Typologie_Box.ToString ())
		                          .SetCustomMetric (2,Coins_Lost_Number.ToString ())
		                          .SetEventValue (0));
	}
	
	/// <summary>
	/// Carries only division and level; no amount is attached to this hit.
	/// </summary>
	void OnCoinsBought(int Division_Number, int Level_Number){
		if(log){
			Debug.Log("Coins Bought");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Shop")
		                          .SetEventAction ("Coins_Bought")
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetEventValue (0));
	}
	
	#endregion
	
	#region Boxes
	/// <summary>
	/// The label is the where_from text exactly as passed in. Division, level and box type go into
	/// dimensions 1 to 3.
	/// </summary>
	void OnBoxWon(string where_from,int Division_Number, int Level_Number, int Typologie_Box){
		if(log){
			Debug.Log("On Box Won");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Boxes")
		                          .SetEventAction ("Box_Won")
		                          .SetEventLabel (where_from)
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomDimension (3, Typologie_Box.ToString ())
		                          .SetEventValue (0));
	}
	
	/// <summary>
	/// Besides the Boxes hit, this handler marks the first unblock ever started as an onboarding
	/// milestone.
	/// </summary>
	void OnBoxBeginUnblock(int Division_Number, int Level_Number, int Typologie_Box, int seconds){
		if(log){
			Debug.Log("On Box Begin Unblock");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Boxes")
		                          .SetEventAction ("Box_Begin_Unblock")
		                          .SetEventLabel (Typologie_Box.ToString ())
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomDimension (3, Typologie_Box.ToString ())
		                          .SetEventValue (0));

		//Onboarding

		int firstBoxUnblock = PlayerPrefs.GetInt("first_box_unblock");
		// A missing key reads as 0, so only the first unblock on an install passes this check. It
		// raises UnlockFirstBoxEvent with the box type and then stores the flag, so later
		// unblocks, in this session or the next, skip it.
		if(firstBoxUnblock != 1){
			OnboardingEventManager.UnlockFirstBoxEvent(Typologie_Box);
			PlayerPrefs.SetInt("first_box_unblock",1);
		}
	}
	
	/// <summary>
	/// Metric 2 carries the coins spent to finish the unblock early, while the box type appears as
	/// both the label and dimension 3.
	/// </summary>
	void OnBoxUnblockbyCoins(int Division_Number, int Level_Number, int Typologie_Box, int Coins_Lost_Number){
		if(log){
			Debug.Log("On Box Unblocked by Coins");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Boxes")
		                          .SetEventAction ("Box_Unblocked_by_Coins")
		                          .SetEventLabel (Typologie_Box.ToString ())
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomDimension (3, Typologie_Box.ToString ())
		                          .SetCustomMetric (2, Coins_Lost_Number.ToString ())
		                          .SetEventValue (0));
	}
	
	/// <summary>
	/// Maps the rewards to metrics: coins to 1, cash to 7, player cards to 5, skill cards to 6 and
	/// experience to 12. The label is the Where_From text.
	/// </summary>
	void OnBoxOpened(string Where_From, int Division_Number, int Level_Number, int Typologie_Box, int Coins_Won_Number, int Cash_Won_Number, int Cards_Players_Won_Number, int Cards_Skills_Won_Number, int Experience_Won_Number){
		if(log){
			Debug.Log("On Box Opened");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Boxes")
		                          .SetEventAction ("Box_Opened")
		                          .SetEventLabel (Where_From)
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomDimension (3, Typologie_Box.ToString ())
		                          .SetCustomMetric (1, Coins_Won_Number.ToString ())
		                          .SetCustomMetric (7, Cash_Won_Number.ToString ())
		                          .SetCustomMetric (5, Cards_Players_Won_Number.ToString ())
		                          .SetCustomMetric (6, Cards_Skills_Won_Number.ToString ())
		                          .SetCustomMetric (12, Experience_Won_Number.ToString ())
		                          .SetEventValue (0));

		//Onboarding

		int firstBoxOpened = PlayerPrefs.GetInt("first_box");
		// Works like the first-unblock check. Only the first opened box on an install raises
		// OpenFirstBoxEvent, and then the first_box flag is stored.
		if(firstBoxOpened != 1){
			OnboardingEventManager.OpenFirstBoxEvent(Typologie_Box);
			PlayerPrefs.SetInt("first_box",1);
		}
	}
	#endregion
	
	#region Screens
	/// <summary>
	/// Screen handlers send a screen view. The screen name is not always the handler's name: see
	/// Division and DivisionInfo below.
	/// </summary>
	void OnHome(){
		if(log){
			Debug.Log("On Home Screen");		
		}
		googleAnalytics.LogScreen ("Home");
	}
	
	void OnBoard(){
		if(log){
			Debug.Log("On Board Screen");		
		}
		googleAnalytics.LogScreen ("Board");
	}
	
	void OnLineup(){
		if(log){
			Debug.Log("On Lineup Screen");		
		}
		googleAnalytics.LogScreen ("Line_up");
	}
	
	/// <summary>
	/// The division screen is reported as "Stadium", and its info screen as "Info_Stadium".
	/// </summary>
	void OnDivision(){
		if(log){
			Debug.Log("On Division Screen");		
		}
		googleAnalytics.LogScreen ("Stadium");
	}
	
	void OnDivisionInfo(){
		if(log){
			Debug.Log("On Division info Screen");		
		}
		googleAnalytics.LogScreen ("Info_Stadium");
	}

	/// <summary>
	/// Sends a screen view and also an event in category "Screen" under the same name. Reports can
	/// therefore count this screen either way.
	/// </summary>
	void OnUserRegisterScreen(){
		if(log){
			Debug.Log("On User register Screen");		
		}
		googleAnalytics.LogScreen ("User_Name");
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Screen")
		                          .SetEventAction ("User_Name")
		                          .SetEventValue (0));
	}

	/// <summary>
	/// Like the register screen, Store sends both a screen view and a "Screen" event.
	/// </summary>
	void OnStore(){
		if(log){
			Debug.Log("On Store Screen");		
		}
		googleAnalytics.LogScreen ("Store");
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Screen")
		                          .SetEventAction ("Store")
		                          .SetEventValue (0));
	}
	#endregion
	
	#region Games
	/// <summary>
	/// Every game handler returns early while the active scene is "ReplayPlayer", so nothing is
	/// sent from that scene.
	/// </summary>
	void OnBeginGame(int Division_Number, int Level_Number, int Coins_User_Number, int Cash_User_Number){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Game did begin");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Begin_Game")
		                          .SetEventValue (0)
		                          .SetCustomDimension (1, Division_Number.ToString ())
		                          .SetCustomDimension (2, Level_Number.ToString ())
		                          .SetCustomMetric (3, Coins_User_Number.ToString ())
		                          .SetCustomMetric (9, Cash_User_Number.ToString ()));

		//Onboarding
		int firstMatchStart = PlayerPrefs.GetInt("first_match_start");
		// Begin_Game itself is still logged in the "Tutorial" scene. The first-match milestone,
		// however, is only raised and stored outside it, so a tutorial match does not use up the
		// flag.
		if(firstMatchStart != 1 && SceneManagerHelper.ActiveSceneName != "Tutorial"){
			OnboardingEventManager.FirstGameBeganEvent();
			PlayerPrefs.SetInt("first_match_start",1);
		}

	}
	
	void OnBeginGameWithBot(){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Begin game with bot");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Begin_Game_with_Bot")
		                          .SetEventValue (0));
	}
	
	/// <summary>
	/// The points go into the label and the box number into dimension 3. Metrics 10 and 11 carry
	/// the stars won and lost, and metric 7 the cash won. Unlike Begin_Game, no division or level
	/// dimensions are attached.
	/// </summary>
	void OnFinishGame(int Points, int Box_Number, int Stars_Won_Number, int Stars_Lost_Number, int cash_won){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Finish game");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Finish_Game")
		                          .SetEventLabel (Points.ToString())
		                          .SetCustomDimension (3, Box_Number.ToString ())
		                          .SetCustomMetric (10, Stars_Won_Number.ToString ())
		                          .SetCustomMetric (11, Stars_Lost_Number.ToString ())
		                          .SetCustomMetric (7, cash_won.ToString ())
		                          .SetEventValue (0));
		
		//Onboarding
		int firstMatchEnd = PlayerPrefs.GetInt("first_match_end");
		// Mirrors the first-match-start check: outside the tutorial scene, the first finished
		// match raises FirstGameFinishedEvent and then stores first_match_end.
		if(firstMatchEnd != 1 && SceneManagerHelper.ActiveSceneName != "Tutorial"){
			OnboardingEventManager.FirstGameFinishedEvent();
			PlayerPrefs.SetInt("first_match_end",1);
		}
		// Match_Won is sent only when the match gave more than zero stars. A result with 0 or
		// negative stars sends only Finish_Game.
		if (Stars_Won_Number > 0)
		{
		    SendWin();
		}
		if (Stars_Won_Number > 0)
		{
			try{
			    // Compares the stored best with User.stars, the user's current star total, rather
			    // than with this match's Stars_Won_Number. For example, a stored 120 and a total
			    // of 135 tracks HIGHSCORE and stores 135, and a later total of 130 tracks nothing.
			    // With no key stored the best reads 0, so the first win with a positive total
			    // always tracks.
			    if(PlayerPrefs.GetInt("max_stars_score") < User.stars){
					Tellevik.TrackAction(Tellevik.ACTION.HIGHSCORE);
					PlayerPrefs.SetInt("max_stars_score",User.stars);
				}
			}catch(System.Exception error){
				Debug.Log("Error with tracking tellevik: "+error.ToString());
			}
		}
	}
	/// <summary>
	/// Sends a bare Match_Won event with value 0. In the code shown it is only called from
	/// OnFinishGame, after a positive star count.
	/// </summary>
	void SendWin(){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory("Game")
		                          .SetEventAction("Match_Won")
		                          .SetEventValue(0));
	}
	
	/// <summary>
	/// The parameterless game handlers from here on each send one event in category "Game", with
	/// value 0 and no label or dimensions.
	/// </summary>
	void OnAbandonedGame(){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Abandoned game");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Abandoned_Game")
		                          .SetEventValue (0));
	}
	
	void OnFinishGameDraw(){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Finish game draw");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Finish_Game_Draw")
		                          .SetEventValue (0));
	}
	
	void OnMovementTimeout(){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Movement time out");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Movement_time_out")
		                          .SetEventValue (0));
	}

	void OnGameLostDesconexion(){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Game Lost Desconexion");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Game_Lost_Desconexion")
		                          .SetEventValue (0));
	}

	void OnGameWonDesconexion(){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Game Won Desconexion");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Game_Won_Desconexion")
		                          .SetEventValue (0));
	}

	void OnGameWonAFK(){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Game Won AFK");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Game_Won_AFK")
		                          .SetEventValue (0));
	}

	void OnGamelostAFK(){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Game Lost AFK");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Game_Lost_AFK")
		                          .SetEventValue (0));
	}

	/// <summary>
	/// The event label is the fixed text First_Message_Match.
	/// </summary>
	void OnMatchwithChat(string firstmessage){
		if(SceneManagerHelper.ActiveSceneName == "ReplayPlayer")
			return;
		if(log){
			Debug.Log("Match with chat");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Game")
		                          .SetEventAction ("Match_With_Chat")
		                          .SetEventLabel ("First_Message_Match")
		                          .SetEventValue (0));
	}
	#endregion
	
	#region Tutorial
	/// <summary>
	/// Stores tutorial_started as 1 before logging the hit. Nothing here ever resets it.
	/// </summary>
	void OnTutorialBegin(){
		
		PlayerPrefs.SetInt("tutorial_started",1);

		if(log){
			Debug.Log("Tutorial did begin");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Onboarding")
		                          .SetEventAction ("Begin_Tutorial")
		                          .SetEventLabel ("Begin_Tutorial")
		                          .SetEventValue (0));
	}
	
	void OnTutorialEnd(){
		if(log){
			Debug.Log("Tutorial did end");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Onboarding")
		                          .SetEventAction ("End_Tutorial")
		                          .SetEventLabel ("End_Tutorial")
		                          .SetEventValue (0));
		
		// As in OnDivisionUp, a tracking failure is only printed, after the End_Tutorial hit has
		// already been sent.
		try{
			Tellevik.TrackAction(Tellevik.ACTION.TUTORIAL_COMPLETED);
			
		}catch(System.Exception error){
			Debug.Log("Error with tracking tellevik: "+error.ToString());
		}
	}
	
	/// <summary>
	/// The label joins the step number and the sequence type. Concatenating the enum uses its
	/// ToString: the member name for a defined value, or the number otherwise. Step 3 of a sequence
	/// gives "3 - " followed by that name.
	/// </summary>
	void OnStepsTutorial(TutorialSequenceType id, int number){
		if(log){
			Debug.Log("In tutorial steps number:"+number+" Sequence type:"+id.ToString());		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Onboarding")
		                          .SetEventAction ("Begin_Tutorial_Step")
		                          .SetEventLabel (number+" - "+id)
		                          .SetEventValue (0));
		
	}
	
	/// <summary>
	/// Uses the same label format as the step-start handler, so a start and an end hit can be
	/// paired by label.
	/// </summary>
	void OnEndStepsTutorial(TutorialSequenceType id, int number){
		if(log){
			Debug.Log("In tutorial end steps number:"+number+" Sequence type:"+id.ToString());		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Onboarding")
		                          .SetEventAction ("End_Tutorial_Step")
		                          .SetEventLabel (number+" - "+id)
		                          .SetEventValue (0));
		
	}
	#endregion
	
	#region On Boarding
	
	/// <summary>
	/// The starting coin amount is sent as the numeric event value. OnInitialCash does the same
	/// with the cash amount.
	/// </summary>
	void OnInitialCoins(int coins){
		if(log){
			Debug.Log("Send initial coins");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Onboarding")
		                          .SetEventAction ("Initial_Coins")
		                          .SetEventValue (coins));
	}
	
	void OnInitialCash(int cash){
		if(log){
			Debug.Log("Send initial cash");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Onboarding")
		                          .SetEventAction ("Initial_Cash")
		                          .SetEventValue (cash));
	}
	
	/// <summary>
	/// Card counts travel as label text and set no event value. They can be grouped by label but
	/// not summed as values.
	/// </summary>
	void OnInitialCardsPlayers(int cardsPlayers){
		if(log){
			Debug.Log("Send initial cards players");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Onboarding")
		                          .SetEventAction ("Initial_Cards_Players")
		                          .SetEventLabel (cardsPlayers.ToString()));
	}
	
	void OnInitialCardsSkills(int skills){
		if(log){
			Debug.Log("Send initial cards skills");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
		                          .SetEventCategory ("Onboarding")
		                          .SetEventAction ("Initial_Cards_Skills")
		                          .SetEventLabel (skills.ToString()));
	}
	
	void OnFBConnect(){
		if(log){
			Debug.Log("Connected FB");		
		}
		googleAnalytics.LogEvent(new EventHitBuilder()
		                         .SetEventCategory("Onboarding")
		                         .SetEventAction("FB_connect")
		                         .SetEventValue(0));
	}

	/// <summary>
	/// The id is the box type that OnBoxOpened passes when it raises OpenFirstBoxEvent. The
	/// empty-string concatenation turns it into the label text.
	/// </summary>
	void OnOpenFirstBox(int id){
		if(log){
			Debug.Log("First box opened");		
		}
		googleAnalytics.LogEvent(new EventHitBuilder()
		                         .SetEventCategory("Onboarding")
		                         .SetEventAction("Open_First_Box")
		                         .SetEventLabel(id+"")
		                         .SetEventValue(0));
		
	}
	
	/// <summary>
	/// Receives the box type that OnBoxBeginUnblock passes with UnlockFirstBoxEvent, and sends it
	/// as the label.
	/// </summary>
	void OnFirstBoxUnblock(int id){
		if(log){
			Debug.Log("First box unblocked");		
		}
		googleAnalytics.LogEvent(new EventHitBuilder()
		                         .SetEventCategory("Onboarding")
		                         .SetEventAction("Box_Begin_Unblock_First")
		                         .SetEventLabel(id+"")
		                         .SetEventValue(0));
		
	}
	
	/// <summary>
	/// The two playtime milestones are raised by TimeCountRoutine, at most once each per install.
	/// </summary>
	void OnIngame60secs(){
		if(log){
			Debug.Log("60 secs in game");		
		}
		googleAnalytics.LogEvent(new EventHitBuilder()
		                         .SetEventCategory("Onboarding")
		                         .SetEventAction("60_secs_ingame")
		                         .SetEventValue(0));
	}
	
	void OnIngame180secs(){
		if(log){
			Debug.Log("180 secs in game");		
		}
		googleAnalytics.LogEvent(new EventHitBuilder()
		                         .SetEventCategory("Onboarding")
		                         .SetEventAction("180_secs_ingame")
		                         .SetEventValue(0));
	}
	
	/// <summary>
	/// FirstGameBeganEvent is raised from OnBeginGame behind the first_match_start flag, and
	/// FirstGameFinishedEvent from OnFinishGame behind first_match_end.
	/// </summary>
	void OnFirstGameBegan(){
		if(log){
			Debug.Log("First game began");		
		}
		googleAnalytics.LogEvent(new EventHitBuilder()
		                         .SetEventCategory("Onboarding")
		                         .SetEventAction("First_game_Began")
		                         .SetEventValue(0));
	}
	
	void OnFirstGameFinished(){
		if(log){
			Debug.Log("First game finished");		
		}
		googleAnalytics.LogEvent(new EventHitBuilder()
		                         .SetEventCategory("Onboarding")
		                         .SetEventAction("First_game_Finished")
		                         .SetEventValue(0));
		
	}
	
	/// <summary>
	/// The result text given by the caller becomes the event label unchanged.
	/// </summary>
	void OnGameTutorialResult(string result){
		if(log){
			Debug.Log("Game tutorial result");		
		}
		googleAnalytics.LogEvent(new EventHitBuilder()
		                         .SetEventCategory("Onboarding")
		                         .SetEventAction("Game_Tutorial_Result")
		                         .SetEventLabel(result)
		                         .SetEventValue(0));
		
	}
	
	/// <summary>
	/// OnFirstLogin and OnLogin only print to the console when log is set. Neither sends a hit.
	/// </summary>
	void OnFirstLogin(){
		if(log){
			Debug.Log("First Login");		
		}
	}
	
	void OnLogin(){
		if(log){
			Debug.Log("Login");		
		}
	}
	#endregion

	/// <summary>
	/// Needs a GoogleAnalyticsV3 component on the same GameObject. If there is none, GetComponent
	/// yields null and every later hit call dereferences the field.
	/// </summary>
	void Awake () {
		googleAnalytics = GetComponent<GoogleAnalyticsV3> ();
	}

	/// <summary>
	/// Callable without an instance, but it relies on the field set by Awake. Dimension 4 takes
	/// User.stars as read at the moment of the call, and the label is the rank.
	/// </summary>
	public static void SeasonRank (int rankNumber) {
		if(log){
			Debug.Log("Season Rank");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
			.SetEventCategory ("Achievements")
			.SetEventAction ("Rank_End_Season")
			.SetEventLabel (rankNumber.ToString ())
			.SetCustomDimension (4, User.stars.ToString ())
			.SetEventValue (0));
	}

	/// <summary>
	/// Same shape as SeasonRank, with the leaderboard position as the label.
	/// </summary>
	public static void SeasonRankingPosition (int position) {
		if(log){
			Debug.Log("Season Ranking Position");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
			.SetEventCategory ("Achievements")
			.SetEventAction ("Ranking_Position")
			.SetEventLabel (position.ToString ())
			.SetCustomDimension (4, User.stars.ToString ())
			.SetEventValue (0));
	}

	/// <summary>
	/// Unlike the other season helpers, this reads the division and level from User for dimensions
	/// 1 and 2 instead of taking parameters.
	/// </summary>
	public static void SeasonButtonClick () {
		if(log){
			Debug.Log("Season Button Click");		
		}
		googleAnalytics.LogEvent (new EventHitBuilder()
			.SetEventCategory ("Achievements")
			.SetEventAction ("Click_Season_Button")
			.SetEventLabel ("Click_Season_Button")
			.SetCustomDimension (1, User.userDivision.ToString ())
			.SetCustomDimension (2, User.userLevel.ToString ())
			.SetEventValue (0));
	}

	/// <summary>
	/// Ignores the log flag. The event value is always 1 and the label is the attempt count as
	/// text.
	/// </summary>
	public static void LogPhotonError(int times) {
		googleAnalytics.LogEvent (new EventHitBuilder ()
			.SetEventCategory ("Errors")
			.SetEventAction ("Photon reconnection attempt")
			.SetEventLabel(times.ToString())
			.SetEventValue (1));
	}


	/// <summary>
	/// Logs only a transaction hit, with the currency fixed to EUR and tax and shipping set to 0.
	/// Unlike ProductBought, no item hit is sent.
	/// </summary>
	public static void Event_Coins_Won_because_ads (string ID_payment,  string Product_Buyed, float Revenue) {
		googleAnalytics.LogTransaction(new TransactionHitBuilder ()
	    .SetTransactionID(ID_payment)
	    .SetAffiliation(Product_Buyed)
	    .SetRevenue(Revenue)
	    .SetTax(0.00)
	    .SetShipping(0.00)
			.SetCurrencyCode("EUR"));
	}

	/// <summary>
	/// Sends a transaction hit and then an item hit that share the transaction ID. This lets the
	/// item be linked to its transaction. The product identifier serves as the affiliation, the
	/// item name and the SKU.
	/// </summary>
	public static void ProductBought(string transactionIdentifier, string productIdentifier, float price, int cantidad, string CurrencyCode) {


		googleAnalytics.LogTransaction(new TransactionHitBuilder ()
			.SetTransactionID(transactionIdentifier)
			.SetAffiliation(productIdentifier)
			.SetRevenue(price)
			.SetTax(0.00)
			.SetShipping(0.00)
			.SetCurrencyCode(CurrencyCode));

		// The item price is the per-unit price, computed as total over quantity: 10 for 4 units
		// gives 2.5, and 4.99 for 1 unit stays 4.99. This is float division, so a quantity of 0
		// does not throw; it yields infinity, or NaN when the price is also 0.
		googleAnalytics.LogItem(new ItemHitBuilder ()
			.SetTransactionID(transactionIdentifier)
			.SetName(productIdentifier)
			.SetSKU(productIdentifier)
			.SetCategory("Coins")
			.SetQuantity(cantidad)
			.SetPrice(price/cantidad)
			.SetCurrencyCode(CurrencyCode));


		if (log == true) {
			Debug.Log ("Product bought: " + transactionIdentifier + " " + productIdentifier + " " + price);
		}

	}

	/// <summary>
	/// Reads User.id when called, so the override only takes the current id. The id is printed
	/// after the override has been set.
	/// </summary>
	public static void SetUserID () {
		googleAnalytics.SetUserIDOverride (User.id.ToString());
		if(log){
			Debug.Log("User ID: " + User.id.ToString());		
		}
	}

}
