/*
 * Keeps the news loaded from JSON in static state and builds the UI rows on first open. Init
 * appends the parsed items and flags those newer than the highest id saved in PlayerPrefs. Open
 * saves the current highest id as read and instantiates one NewsElement per item, and later opens
 * reuse those rows.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;

public class NewsManager : MonoBehaviour
{
    public GameObject elementPrefab, holder, newsHolder;
    public Sprite[] newsImageTypes;

    public static NewsManager instance;

    /// <summary>
    /// Static, so it outlives this component; each Init call appends, so calling Init twice lists
    /// the items twice.
    /// </summary>
    public static List<NewsData> newsList = new List<NewsData>();
    private List<NewsElement> newsElementList = new List<NewsElement>();

    void Awake()
    {
        instance = this;
    }

    public static void Init(JSONNode rawData)
    {
        if (rawData == null) { return; }

        for (int i = 0; i < rawData.Count; i++)
        {
            newsList.Add(new NewsData(rawData[i]));
        }

        // Called for its side effect of setting isNew; the count is dropped here.
        GetNumUnreadNews();
    }

    public Sprite GetSpriteByType(NewsType t)
    {
        // Types start at 1, so type 1 uses newsImageTypes[0].
        return newsImageTypes[(int)t - 1];
    }

    public void Open()
    {
        SectionManager.canSwipeSection = false;
        holder.SetActive(true);
        // Saving the read mark before the rows are built does not clear isNew, so rows built now
        // still show their marker.
        SetReadNews();

        // Rows are built only on an open that finds none already built.
        if (newsElementList != null && newsElementList.Count > 0) { return; }

        for (int i = 0; i < newsList.Count; i++)
        {
            CreateElement(newsList[i]);
        }

    }

    public static int GetNumUnreadNews()
    {
        if (newsList == null)
        {
            return 0;
        }

        // GetInt returns 0 when the key was never saved, so at first every item with a positive id
        // counts as unread. With 5 saved and ids 4, 6 and 7, the result is 2.
        int maxid = PlayerPrefs.GetInt("last_news_max_id");

        int retorno = 0;

        for (int i = 0; i < newsList.Count; i++)
        {
            if (maxid < newsList[i].id)
            {
                retorno++;
                newsList[i].isNew = true;
            }
        }

        return retorno;
    }

    public void SetReadNews()
    {
        int maxId = 0;

        if (newsList == null) { return; }

        for (int i = 0; i < newsList.Count; i++)
        {
            if (maxId < newsList[i].id)
            {
                maxId = newsList[i].id;
            }
        }

        // With an empty list this stores 0.
        PlayerPrefs.SetInt("last_news_max_id", maxId);
    }

    public void Close()
    {
        SectionManager.canSwipeSection = true;
        holder.SetActive(false);
    }

    private void CreateElement(NewsData data)
    {
        GameObject element = GameObject.Instantiate(elementPrefab, Vector3.zero, Quaternion.identity, newsHolder.transform) as GameObject;
        element.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        element.gameObject.GetComponent<NewsElement>().Init(data);
        newsElementList.Add(element.gameObject.GetComponent<NewsElement>());
    }
}
