/*
 * Bridges game events to Google Play Games achievements and the stars leaderboard. A scene
 * instance registers itself in Awake as the static instance that the static login and sync methods
 * rely on. While enabled, it listens for division-up, card, win, club and section-loaded events.
 * The first home section loaded starts an automatic sign-in after a half-second delay, and DoLogin
 * handles manual sign-in. On success, either path updates the home buttons and calls
 * CheckClubAchievement to push the club, division and star state the player already has.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Achievements;
using GooglePlayGames.BasicApi.SavedGame;


public class AchievementsPRINOTRA : MonoBehaviour {
    /// <summary>
    /// Set in Awake; the static methods read it, so an instance must have woken before they are
    /// called.
    /// </summary>
    public static AchievementsPRINOTRA instance = null;
    /// <summary>
    /// True while an Authenticate call is pending, so DoLogin and InitAuto don't start a second
    /// one; the callback clears it whatever the result.
    /// </summary>
    protected bool isAuthing;

    /// <summary>
    /// Static, so it outlives this component: once a home section has triggered auto sign-in, later
    /// home loads skip it.
    /// </summary>
    public static bool alreadyAutoDone = false;

    void OnEnable()
	{
		EventManager.DivisionUp += new EventManager.LevelUpHandler (ReportDivisionLevelUp);
		LineUpEventManager.CardReceivedDidFinish += new LineUpEventManager.CardReceivedDidFinishEventHandler (OnCardReceived);
		GameEventManager.GameWin += new GameEventManager.GameEndWithResultEventHandler(OnGameWin);
		HomeEventManager.ClubJoined += new HomeEventManager.PlayButtonEventHandler(OnClubJoined);
		EventManager.SectionLoaded += new EventManager.SectionLoadedHandler(OnSectionLoaded);
	}
	void OnDisable()
	{
		// Removing a freshly built delegate works because C# delegates compare equal when they
		// wrap the same method on the same target.
		EventManager.DivisionUp -= new EventManager.LevelUpHandler(ReportDivisionLevelUp);
		LineUpEventManager.CardReceivedDidFinish -= new LineUpEventManager.CardReceivedDidFinishEventHandler (OnCardReceived);
		GameEventManager.GameWin -= new GameEventManager.GameEndWithResultEventHandler(OnGameWin);
		HomeEventManager.ClubJoined -= new HomeEventManager.PlayButtonEventHandler(OnClubJoined);
		EventManager.SectionLoaded -= new EventManager.SectionLoadedHandler(OnSectionLoaded);
	}
	void OnSectionLoaded (MenuSection section)
	{
		if (section is HomeSection)
		{
			if (alreadyAutoDone) {
				return;
			}
			alreadyAutoDone = true;
			StartCoroutine(InitAuto());
            Debug.Log("INIT AUTO");
		}
	}




	void Awake()
	{
		instance = this;
		
	}


	public static void DoLogin()
	{
		PlayGamesPlatform.Activate ();
		// Skips when already signed in or a sign-in is pending; isAuthing is cleared before the
		// success check, so a failed attempt can be retried.
		if (!Social.localUser.authenticated && !instance.isAuthing)
        {
            instance.isAuthing = true;
			Social.localUser.Authenticate((bool success) => {
                Debug.Log("AUTH ON GOOGLE PLAY DONE: "+ success+"#"+Social.localUser.userName);
                instance.isAuthing =false ;
                Social.LoadAchievements((IAchievement[] arr) => {
                    return;
                });
                if(success)
				{
					// If no HomeManager is in the scene, the button update is skipped but
					// achievements still sync.
					HomeManager ho = GameObject.FindObjectOfType(typeof(HomeManager)) as HomeManager;
					if(ho !=null)
					{
						ho.ShowLeaderBoardButtons(true);
						ho.ShowPlayServicesLoginButtons(false);
					}
					CheckClubAchievement();
				}
			});
		}
	}
	public static void ShowLeaderBoard()
	{
		PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_ID_STARS");   
	}
	public static void ShowAchievements()
	{
		Social.ShowAchievementsUI ();
	}
	public static bool IsShowLoginButton()
	{
		return !Social.localUser.authenticated;
	}
	public static void CheckClubAchievement()
	{
        // Non-null club data counts as membership and completes the club achievement.
        if(ClubConnectionManager.clanData != null){
            instance.OnClubJoined();
        }
		// Reports every division from 8 down to the current one, e.g. User.userDivision 3 reports
		// 8, 7, 6, 5, 4 and 3; a value above 8 reports none.
		for (int i = 8; i >= User.userDivision; i--) {
			instance.ReportDivisionLevelUp (i);
		}
		Social.ReportScore (User.stars, "LEADERBOARD_ID_STARS", success => {});
        
    }


	IEnumerator InitAuto()
	{
		yield return new  WaitForSeconds(0.5f);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate ();
		if (!Social.localUser.authenticated && !instance.isAuthing)
		{
			PlayerPrefs.SetInt ("first_time_play_services",1);
			instance.isAuthing = true;
			Social.localUser.Authenticate((bool success) => {
				instance.isAuthing =false ;
				Debug.Log("AUTH ON GOOGLE PLAY DONE: "+ success+"#"+Social.localUser.userName);
				Social.LoadAchievements((IAchievement[] arr) => {
                    return;
                });
				if(success)
				{
					HomeManager ho = GameObject.FindObjectOfType(typeof(HomeManager)) as HomeManager;
					if(ho !=null)
					{
						ho.ShowLeaderBoardButtons(true);
						ho.ShowPlayServicesLoginButtons(false);
					}
					CheckClubAchievement();
				}
			});
		}

	}

	private void OnClubJoined()
	{

		Social.ReportProgress ("ACHIEVEMENT_ID_CLUB_JOINED", 100, successAchievement => {});

	}


	private void OnGameWin(int homeScore, int rivalScore, int stars)
	{
		// Each win adds one step to all five incremental win achievements; the star total is then
		// pushed to the leaderboard.
		PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_WINS_1", 1,success => {});
		PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_WINS_2", 1,success => {});
		PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_WINS_3", 1,success => {});
		PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_WINS_4", 1,success => {});
		PlayGamesPlatform.Instance.IncrementAchievement("ACHIEVEMENT_ID_WINS_5", 1,success => {});


		Social.ReportScore (User.stars, "LEADERBOARD_ID_STARS", success => {});

	}


	private void OnCardReceived(CardData cd)
	{
		CollectionManager collectionManager = GameObject.FindObjectOfType<CollectionManager>();

		float prc = 0f;
		float prcM = 0f;
		// Progress is the owned share as a percentage, e.g. 30 owned of 120 players gives 0.25,
		// then 25.
		prc = (float)collectionManager.GetNumOwnedPlayers () / (float)collectionManager.GetAllPlayers ().Count;
		prcM = (float)collectionManager.GetNumOwnedMagics () / (float)collectionManager.GetAllMagicCards ().Count;
		prc *= 100;

		prcM *= 100;
		Social.ReportProgress ("ACHIEVEMENT_ID_PLAYER_COLLECTION", prc, successAchievement => {});
        Social.ReportProgress("ACHIEVEMENT_ID_MAGIC_COLLECTION", prcM, successAchievement => { });
    }



	public void ReportDivisionLevelUp(int division)
	{
		string achievement = string.Empty;
		switch (division) {
			case 8:
				achievement = "ACHIEVEMENT_ID_DIVISION_8";
				break;
			case 7:
				achievement = "ACHIEVEMENT_ID_DIVISION_7";
				break;
			case 6:
				achievement = "ACHIEVEMENT_ID_DIVISION_6";
				break;
			case 5:
				achievement = "ACHIEVEMENT_ID_DIVISION_5";
				break;
			case 4:
				achievement = "ACHIEVEMENT_ID_DIVISION_4";
				break;
			case 3:
				achievement = "ACHIEVEMENT_ID_DIVISION_3";
				break;
			case 2:
				achievement = "ACHIEVEMENT_ID_DIVISION_2";
				break;
			case 1:
				achievement = "ACHIEVEMENT_ID_DIVISION_1";
				break;
		}

		// Reports the mapped division achievement as fully complete (100).
		Social.ReportProgress (achievement, 100, successAchievement => {
			Debug.Log("ACHIEVEMENT ON GOOGLE PLAY DONE: "+successAchievement);
		});
	}
}
