using UnityEngine;
using TMPro;

/// <summary>
/// The rival's side of the versus screen. GameServices calls Init when the rival's data arrives
/// from initializeMatch; Start fills it too, for a screen first shown after that.
/// </summary>
public class VersusController : MonoBehaviour {

    public static VersusController instance;

    public TextMeshProUGUI rivalName;
    public TextMeshProUGUI rivalLevel;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Init();
    }

    /// <summary>
    /// Shows the rival's name and level from RemotePlayer.
    /// </summary>
    public void Init()
    {
        if (rivalName != null)
        {
            rivalName.text = RemotePlayer.RemoteName != null ? RemotePlayer.RemoteName.ToUpper() : string.Empty;
        }
        if (rivalLevel != null)
        {
            rivalLevel.text = I18NDictionary.Get("info", "user_level", "Level").ToUpper() + " " + RemotePlayer.lvl.ToString();
        }
    }
}
