/*
 * Coordinates the player's club state and the polling of club chat. Init stores the latest server
 * payload in static fields and builds ClanData when the payload names a clan. It then feeds the
 * payload's messages through ClanMessageFactory into ClanChatManager. Two coroutines started in
 * Start poll ClubServices every Config.chatRefreshRateSeconds: one fetches messages while in a
 * clan on the Home scene, and the other checks whether a pending join went through. Static helpers
 * compare clanData with the clan id kept in PlayerPrefs to detect joins and kicks and show the
 * matching overlay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class ClubConnectionManager : MonoBehaviour {
    public static ClubConnectionManager instance = null;
    public IEnumerator routine;
    public IEnumerator acceptedRoutine;
    protected ClubServices services;    
    public static ClanData clanData;
    public static JSONNode dataRaw;
    public static bool checkForJoin;

    private static Action btd;
    // Use this for initialization
    void Start () {
        GetInstance();
        services = FindObjectOfType<ClubServices>();
        // The null checks keep a routine that is already assigned from being started a second
        // time.
        if(routine == null) {
            routine = GetMessagesRoutine();            
            StartCoroutine(routine);
        }
        if(acceptedRoutine == null)
        {
            acceptedRoutine = CheckIfAcceptedRoutine();
            StartCoroutine(acceptedRoutine);
        }
    }

    public static void Init(JSONNode dataRawParam)
    {
        dataRaw = dataRawParam;
        // A payload without an id means the player is in no clan, so clanData becomes null.
        if(dataRawParam != null && !String.IsNullOrEmpty(dataRawParam["id"].Value))
        {
            clanData = new ClanData(dataRawParam);
            // Being in a clan ends any pending join check.
            PlayerPrefs.SetInt("CheckForJoinClub", 0);
            HomeEventManager.ClubJoinedEvent();
        }
        else
        {
            clanData = null;
        }
        // instance must be set by this point, through Start or GetInstance, or the call below
        // throws.
        if(dataRawParam != null)
            instance.OnGetMessages(dataRawParam["messages"]);
    }

    public static ClubConnectionManager GetInstance()
    {
        if (instance != null)
            return instance;

        instance = FindObjectOfType<ClubConnectionManager>();

        return instance;
    }

    public void OnGetMessages(JSONNode messages) {
		for (int i = 0; i < messages.Count; i++)
        {
            // Null results from the factory, such as delete notices, are dropped by AddMessage.
            ClanChatManager.AddMessage(ClanMessageFactory.BuildChatMessage(messages[i]));
        }
    }

    public IEnumerator GetMessagesRoutine() {
        while (true)
        {
            // Waits before each poll, so the first request goes out one interval after Start.
            yield return new WaitForSeconds(Config.chatRefreshRateSeconds);
            if(clanData != null && SceneManagerHelper.ActiveSceneName == "Home")
            {
                services.GetMessages();
            }
            
        }
    }

    public IEnumerator CheckIfAcceptedRoutine()
    {
        while (true)
        {
            // Polls first and waits afterwards. It asks the server only while a join is pending,
            // flagged in memory or by the pref set to 1, and the player has no clan yet.
            if(checkForJoin || PlayerPrefs.GetInt("CheckForJoinClub") == 1)
            {
                if(clanData == null)
                {
                    services.CheckIfJoined();
                }
            }
            yield return new WaitForSeconds(Config.chatRefreshRateSeconds);
        }
    }

    public static void CheckIfReceivedCards() {
        // Reads the received_cards part of the last payload given to Init. Nothing happens without
        // an id or without a ReceivedCardsOverlay in the scene.
        if (dataRaw != null && !String.IsNullOrEmpty(dataRaw["received_cards"]["id"]))
        {
            ReceivedCardsOverlay overlay = GameObject.FindObjectOfType<ReceivedCardsOverlay>();
            if(overlay != null)
            {
                overlay.Init(Int32.Parse(dataRaw["received_cards"]["id"]), Int32.Parse(dataRaw["received_cards"]["amount"]), dataRaw["received_cards"]["donators"]);
            }
        }
    }

    public static void CheckIfJoinedClan()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so the first clan seen counts as newly
        // joined. Storing the id first keeps the overlay from showing again for the same clan.
        if(clanData != null && clanData.id != PlayerPrefs.GetInt("clan_id"))
        {
            PlayerPrefs.SetInt("clan_id", clanData.id);
            UIOverlayManager.CreateClubJoined(I18NDictionary.Get
                ("club", "joined_club", "You have joined a club! Go say hello to your mates on the chat"), LoadChatSection);
			checkForJoin = false;
			PlayerPrefs.SetInt("CheckForJoinClub", 0);
		}
    }

	public static void CheckIfKickedFromClan()
	{
		// Resetting the stored id to 0 means the kick notice appears only once.
		if (clanData == null && PlayerPrefs.GetInt("clan_id") > 0)
		{
			PlayerPrefs.SetInt("clan_id", 0);
			UIOverlayManager.CreateKickedFromClub(I18NDictionary.Get
				("club", "kicked", "You have been kicked from your previous club. You can now join a different one."), null);
		}
	}

    public static void LoadChatSection()
    {
        // Expects both a SectionManager and a ChatSection in the scene; the method is used as the
        // joined overlay's callback above.
        SectionManager sectionManager = FindObjectOfType<SectionManager>();
        sectionManager.LoadSection(FindObjectOfType<ChatSection>());
    }
}
