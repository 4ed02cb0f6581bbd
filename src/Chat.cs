/*
 * Drives a chat widget with three panels (menu, reply and button), and ShowChat leaves exactly one
 * of them active. ShowReply casts an option index to ChatOptions, then shows an emoji prefab for
 * the first five options or localized text for the rest. It also sizes and positions the reply
 * panel and stamps the time. Update closes the reply two seconds later and returns to the button
 * panel, which then runs OnAnimationBocadilloStart.
 */
using UnityEngine;

public class Chat : MonoBehaviour 
{

    /// <summary>
    /// Order matters: ShowReply casts raw ints onto this enum, so the first five values (angry to
    /// sleepy) are emoji options and the rest are text options.
    /// </summary>
    public enum ChatOptions {angry,cry,exited,joker,sleepy,greetings,threaten,well_played,oops,thanks,bye}
	public UnityEngine.UI.Text userName;
	public UnityEngine.UI.Text userLevel;
	public GameObject chatMenu;
	public GameObject chatReply;
	public GameObject chatButton;

	private const float r_emoji_height = 133.3f;
	private const float r_text_height = 66.7f;

	private const float show_time_reply = 2f;

	public GameObject replyAnim;
	public UnityEngine.UI.Text replyText;
	/// <summary>
	/// The one emoji instance currently shown; CreateAnimation destroys the previous one before
	/// replacing it.
	/// </summary>
	private GameObject go;

	public GameObject[] emojis;

	public string[] text;

	public AudioClip[] clips;

	public UnityEngine.UI.Image facebookPhoto;
	private bool over;
	/// <summary>
	/// Time.time when the current reply was shown; Update measures the two-second timeout from it.
	/// </summary>
	public float t;
	/// <summary>
	/// Set by ShowReply and cleared when Update closes the reply, so the timeout fires once per
	/// reply.
	/// </summary>
	private bool playing;


	void Update()
	{
		if(chatReply.activeSelf)
		{

			// Example: a reply shown at t = 10 closes on the first frame after 12 seconds.
			if((t+show_time_reply < Time.time) && playing)
			{
				CloseReply();
				playing = false;
			}
		}
	}

	public void CloseChatClickedOutside()
	{
		chatMenu.GetComponent<ChatAnimationController>().ResetTransformAnimation();
		ShowChat(chatButton);
		chatButton.GetComponent<ChatAnimationController>().OnAnimationBocadilloStart();
	}

	/// <summary>
	/// Deactivates all three panels first, so passing any one of them leaves only that one active.
	/// </summary>
	public void ShowChat(GameObject chat)
	{
		chatMenu.SetActive(false);
		chatReply.SetActive(false);
		chatButton.SetActive(false);
		chat.SetActive(true);

	}

	public void ShowReply(int op, float emojiPosY, float textPosY)
	{
		playing = true;
		ChatOptions option = (ChatOptions)op;
		chatMenu.GetComponent<ChatAnimationController>().ResetTransformAnimation();
		ShowChat(chatReply);
		chatReply.GetComponent<ChatAnimationController>().option = op;


		// Example: op 2 (exited) uses emojis[2] and the taller 133.3 height; op 7 (well_played)
		// shows text at 66.7.
		if(option <= ChatOptions.sleepy)
		{
			ReplyEmoji(op);
			chatReply.GetComponent<RectTransform>().localPosition = new Vector3(chatReply.GetComponent<RectTransform>().localPosition.x, emojiPosY, 0);
		}
		else
		{
			ReplyText(option);
			chatReply.GetComponent<RectTransform>().localPosition = new Vector3(chatReply.GetComponent<RectTransform>().localPosition.x, textPosY, 0);
		}
		t = Time.time;

	}

	public void CloseReply()
	{
		Destroy(go);
		chatReply.GetComponent<ChatAnimationController>().ResetTransformAnimation();
		ShowChat(chatButton);
		chatButton.GetComponent<ChatAnimationController>().OnAnimationBocadilloStart();
	}


	void CreateAnimation(GameObject anim)	
	{
		if (go != null)
			Destroy(go);
		// replyAnim supplies the position and scale; the clone is parented under chatReply so it
		// is hidden along with that panel.
		go = Instantiate(anim, replyAnim.transform.position, Quaternion.identity) as GameObject;
		go.transform.SetParent(chatReply.transform);
		go.transform.localScale = replyAnim.transform.localScale;
	}

	void ReplyEmoji (int option)
	{
		chatReply.GetComponent<RectTransform>().sizeDelta = new Vector2(chatReply.GetComponent<RectTransform>().sizeDelta.x, r_emoji_height);
		replyText.enabled = false;
		replyAnim.SetActive(true);
		CreateAnimation(emojis[option]);
	}

	void ReplyText(ChatOptions option)
	{
		chatReply.GetComponent<RectTransform>().sizeDelta = new Vector2(chatReply.GetComponent<RectTransform>().sizeDelta.x, r_text_height);
		replyText.enabled = true;
		replyAnim.SetActive(false);
		// The enum name doubles as the lookup key in the "chats" table, for example well_played.
		replyText.text = GetLongText(option.ToString());
	}


	private string GetLongText(string option)
	{
        return I18NDictionary.Get ("chats", option, option);
	}


	private bool IsOver()
	{
		Vector3[] fourCornersArray = new Vector3[4];
		chatMenu.GetComponent<RectTransform>().GetLocalCorners(fourCornersArray);

		Vector2 mousePosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

		if( mousePosition.x >= fourCornersArray[0].x  &&
		    mousePosition.y >= fourCornersArray[0].y &&
		    mousePosition.x <= fourCornersArray[2].x &&
		    mousePosition.y <= fourCornersArray[2].y )
		{
			return true; // Mouse is within the rectTransform
		}

		else return false;
	}

    public void PlayClip(int n)
    {
        GetComponent<AudioSource>().PlayOneShot(clips[n]);
    }

    public void PlayClip(int n, float vol)
    {
        GetComponent<AudioSource>().PlayOneShot(clips[n], vol);
    }




}
