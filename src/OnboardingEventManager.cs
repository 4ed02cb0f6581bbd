/*
 * Declares static events for tutorial and first-session milestones, each paired with a static
 * ...Event method that forwards its arguments to every subscriber. Each raiser first checks for
 * null, so raising an event with no listener does nothing instead of throwing. Listeners subscribe
 * to the event fields directly, and because they are static, a subscription stays in place until
 * it is removed, whatever becomes of any instance of this component. The class adds no state or
 * ordering of its own; callers decide when each milestone fires.
 */
using UnityEngine;

public class OnboardingEventManager : MonoBehaviour {

	public delegate void MilestoneReachedHandler();
    public static event MilestoneReachedHandler BeginTutorial;
	/// <summary>
	/// The delegate type is named for milestones, but only BeginTutorial uses it.
	/// </summary>
	public static void BeginTutorialEvent () {
        if (BeginTutorial != null) {
			BeginTutorial ();
		}
    }

    public delegate void TutorialStepsHandler(int id, string label);
    public static event TutorialStepsHandler StepsTutorial;
	/// <summary>
	/// The method name is singular while the event is StepsTutorial; subscribers attach to
	/// StepsTutorial and receive id and label untouched.
	/// </summary>
	public static void StepTutorialEvent (int id, string label) {
        if (StepsTutorial != null) {
			StepsTutorial (id, label);
		}
    }

    public delegate void InitialCoinsHandler(int coins);
    public static event InitialCoinsHandler InitialCoins;
	/// <summary>
	/// The coins count is passed through as given, with no range check.
	/// </summary>
	public static void InitialCoinsEvent (int coins) {
        if (InitialCoins != null) {
			InitialCoins (coins);
		}
    }
    
	public delegate void InitialCashHandler(int cash);
    public static event InitialCashHandler InitialCash;
	public static void InitialCashEvent (int cash) {
        if (InitialCash != null) {
			InitialCash (cash);
		}
    }
	
	public delegate void InitialCardsPlayersHandler(int cardsPlayers);
    public static event InitialCardsPlayersHandler InitialCardsPlayers;
	/// <summary>
	/// The cardsPlayers count is forwarded unchanged to each handler.
	/// </summary>
	public static void InitialCardsPlayersEvent (int cardsPlayers) {
        if (InitialCardsPlayers != null) {
			InitialCardsPlayers (cardsPlayers);
		}
    }

	public delegate void InitialCardsSkillsHandler(int skills);
    public static event InitialCardsSkillsHandler InitialCardsSkills;
	public static void InitialCardsSkillsEvent (int skills) {
        if (InitialCardsSkills != null) {
			InitialCardsSkills (skills);
		}
    }

	public delegate void FBConnectHandler();
    public static event FBConnectHandler FBConnect;
	/// <summary>
	/// Takes no arguments, so listeners learn only that the connection happened.
	/// </summary>
	public static void FBConnectEvent () {
        if (FBConnect != null) {
			FBConnect ();
		}
    }

	public delegate void OpenFirstBoxHandler(int id);
    public static event OpenFirstBoxHandler OpenFirstBox;
	public static void OpenFirstBoxEvent (int id) {
        if (OpenFirstBox != null) {
			OpenFirstBox (id);
		}
    }

    /// <summary>
    /// UnlockFirstBox shares the OpenFirstBoxHandler delegate, so both events hand their listeners
    /// a single int id.
    /// </summary>
    public static event OpenFirstBoxHandler UnlockFirstBox;
	public static void UnlockFirstBoxEvent (int id) {
        if (UnlockFirstBox != null) {
			UnlockFirstBox (id);
		}
    }

    public delegate void Ingame60secsHandler();
    public static event Ingame60secsHandler Ingame60secs;
	/// <summary>
	/// Raised whenever a caller chooses; nothing here measures the 60 seconds.
	/// </summary>
	public static void Ingame60secsEvent () {
        if (Ingame60secs != null) {
			Ingame60secs ();
		}
    }

    public delegate void Ingame180secsHandler();
    public static event Ingame180secsHandler Ingame180secs;
	/// <summary>
	/// As with Ingame60secs, timing belongs to the caller.
	/// </summary>
	public static void Ingame180secsEvent () {
        if (Ingame180secs != null) {
			Ingame180secs ();
		}
    }

    public delegate void FirstGameBeganHandler ();
    public static event FirstGameBeganHandler FirstGameBegan;
    public static void FirstGameBeganEvent() {
        if (FirstGameBegan != null)
        {
            FirstGameBegan();
        }
    }

    public delegate void FirstGameFinishedHandler ();
    public static event FirstGameFinishedHandler FirstGameFinished;
    public static void FirstGameFinishedEvent () {
        if (FirstGameFinished != null) {
            FirstGameFinished ();
        }
    }

    public delegate void GameTutorialResultHandler(string result);
    public static event GameTutorialResultHandler GameTutorialResult;
    /// <summary>
    /// The result string is forwarded as-is, including null or empty values.
    /// </summary>
    public static void GameTutorialResultEvent (string result) {
        if (GameTutorialResult != null) {
            GameTutorialResult (result);
        }
    }

    public delegate void FirstLoginHandler();
    public static event FirstLoginHandler FirstLogin;
	/// <summary>
	/// FirstLogin and Login are separate events, so a listener wanting both must subscribe to each.
	/// </summary>
	public static void FirstLoginEvent () {
        if (FirstLogin != null) {
			FirstLogin ();
		}
    }

    public delegate void LoginHandler();
    public static event LoginHandler Login;
	public static void LoginEvent () {
        if (Login != null) {
			Login ();
		}
    }
}
