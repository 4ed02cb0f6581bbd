/*
 * Shows one NewsData in a list row: its text, the "new" marker and the sprite NewsManager picks
 * for its type. It can also open the item's link.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewsElement : MonoBehaviour
{
    public NewsData data;
    public Image sp;
    public Text textMessage;
    public GameObject isNewImage;

    public void Init(NewsData data)
    {
        this.data = data;
        textMessage.text = data.text;

        isNewImage.SetActive(data.isNew);

        sp.sprite = NewsManager.instance.GetSpriteByType(data.type);
    }

    public void OpenLink()
    {
        // A row with an empty or missing link does nothing when tapped.
        if (string.IsNullOrEmpty(data.link)) { return; }

        Application.OpenURL(data.link);
    }


}
