/*
 * Shows the news button when Config.newsButtonActive is set, plus a badge with the unread news
 * count that is hidden at zero. The instance field points at the most recently awakened copy.
 * OpenNews refreshes the badge right after opening the news.
 */
using UnityEngine;
using TMPro;

public class NewsButtonManager : MonoBehaviour {
    public GameObject buttonHolder;

    public GameObject badgeHolder;
    public TextMeshProUGUI number;

    public static NewsButtonManager instance;

    void Awake(){
        instance = this;
        buttonHolder.SetActive(Config.newsButtonActive);
    }

	void Start ()
	{
        SetButtonStatus();
	}

    public void SetButtonStatus()
    {
        int numNews = NewsManager.GetNumUnreadNews();
        if (numNews > 0)
        {
            badgeHolder.SetActive(true);
            number.text = numNews.ToString();
        }
        else
        {
            badgeHolder.SetActive(false);
        }
    }

    public void OpenNews()
    {
        NewsManager.instance.Open();
        SetButtonStatus();
    }
}
