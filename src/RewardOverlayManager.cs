/*
 * Shows a reward popup from JSON: the title, "x" plus the amount (for example "x500"), and a coin
 * or cash image.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class RewardOverlayManager : MonoBehaviour
{
    public Text subtitle, amountText;
    public Image rewardImage;
    public Sprite coins, cash;
    public GameObject bg,holder;

    public static RewardOverlayManager instance;

    void Awake()
    {
        instance = this;
    }

    public void Init(JSONNode dataRaw)
    {
        // Null data leaves the popup hidden.
        if (dataRaw == null) return;

        subtitle.text = dataRaw["title"].Value;
        amountText.text = "x" + dataRaw["amount"].Value;

        if (dataRaw["type"].Value == "1")
        {
            //coins
            rewardImage.sprite = coins;
        }
        else {
            // Any type other than "1", including a missing one, shows the cash sprite.
            rewardImage.sprite = cash;
        }

        holder.SetActive(true);
        bg.SetActive(true);
    }

    public void Close() {
        holder.SetActive(false);
        bg.SetActive(false);
    }
}
