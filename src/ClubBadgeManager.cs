/*
 * Shows a counter of unread clan messages and an event badge. Unread means newer than a timestamp
 * kept in PlayerPrefs; loading the chat section stores the latest message timestamp and hides the
 * counter. Counts are checked at Start and on each clan message.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ClubBadgeManager : MonoBehaviour
{
    public TextMeshProUGUI badgeCounter;
	public GameObject badgeHolder;
	public GameObject eventBadge;

    void OnEnable()
    {
		if (!Config.clubActive)
		{
			gameObject.SetActive(false);
		}

        ChatEventManager.ClanMessageReceived += OnClanMessageReceived;
        EventManager.SectionLoaded += OnSectionLoaded;
    }

    void OnDisable()
    {
        ChatEventManager.ClanMessageReceived -= OnClanMessageReceived;
        EventManager.SectionLoaded -= OnSectionLoaded;
    }

    void Start () 
	{
        CheckBadgeStatus();
		
	}

    void OnSectionLoaded(MenuSection section)
    {
        if(section is ChatSection)
        {
            SetLastNumMessages(ClanChatManager.GetLatestMessageTimestamp());
            badgeHolder.SetActive(false);
        }
    }

    void OnClanMessageReceived(ClanMessage message)
    {
        CheckBadgeStatus();
    }

    /// <summary>
    /// A zero count leaves the counter as it was; it is hidden only when the chat section loads.
    /// </summary>
    void CheckBadgeStatus()
    {
        int numNewMessages = ClanChatManager.GetNumMessagesAboveTimestamp(GetLastNumMessages());
        if (numNewMessages > 0)
        {
            badgeHolder.SetActive(true);
            badgeCounter.text = numNewMessages.ToString();
        }
		if (ClubConnectionManager.clanData != null && ClubConnectionManager.clanData.eventTimer > 0)
		{
			eventBadge.SetActive(true);
            try{
                Tellevik.TrackAction(Tellevik.ACTION.JOINED_EVENT);
            }catch{}
		}
		else
		{
			eventBadge.SetActive(false);
		}
    }

    /// <summary>
    /// The key holds a timestamp, not a count; GetInt gives 0 when the key is missing, so before
    /// the first chat visit messages are counted above 0.
    /// </summary>
    int GetLastNumMessages()
    {
        return PlayerPrefs.GetInt("social_messages_time");
    }

    public static void SetLastNumMessages(int time)
    {
        PlayerPrefs.SetInt("social_messages_time", time);
    }
}
