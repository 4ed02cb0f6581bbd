/*
 * Sits on a chat panel and turns its animation-end callbacks into chat state changes, forwarding
 * them to chatU when it is set and to chatR otherwise. Start records the panel's scale and
 * position so that ResetTransformAnimation can restore them after an animation has moved the
 * panel. option holds the chat choice whose reply or sound this panel is handling.
 */
using UnityEngine;

public class ChatAnimationController : MonoBehaviour 
{
    public enum AnimationType
    { bocadillo, button, reply }
    public UserChat chatU;
    public RivalChat chatR;

    private const int sound_in_index = 5;
    private const float volume_in = 0.4f;

	public int option;

    private Vector3 iniScale;
    private Vector3 iniPos;
    private Vector3 iniScaleBocadillo;

	void Start()
	{
        iniScale = GetComponent<RectTransform>().localScale;
        iniPos = GetComponent<RectTransform>().localPosition;
        // Starting scale for the bocadillo animation, applied just before its "init" trigger.
        iniScaleBocadillo = new Vector3(0.1f, 0.1f, 1);
	}

    public void PlayAnimation()
    {
        GetComponent<Animator>().SetBool("run",true);
    }

    public void OnAnimationBocadilloStart()
    {
        GetComponent<RectTransform>().localScale = iniScaleBocadillo;
        GetComponent<Animator>().SetTrigger("init");
    }

    void BocadilloEnd()
    {
        ResetTransformAnimation();
        if(chatU != null) chatU.ShowChat(chatU.chatMenu);
        else chatR.ShowChat(chatR.chatMenu);
    }

    void ButtonEnd()
    {
        if(chatU != null) chatU.ShowReplyUser(option);
        else chatR.SilenceMode();
    }

    void ReplyEnd()
    {
        if(chatU != null) chatU.CloseReply();
        else chatR.CloseReply();
    }

    /// <summary>
    /// When the bocadillo animation ends, the menu opens. When the button animation ends, the reply
    /// follows, or SilenceMode on the rival side. When the reply animation ends, the reply closes.
    /// </summary>
    public void OnAnimationEnd(AnimationType type)
    {
        switch(type)
        {
            case AnimationType.bocadillo:
                BocadilloEnd();
                break;
            case AnimationType.button:
                ButtonEnd();
                break;
            case AnimationType.reply:
                ReplyEnd();
                break;
        }
    }


    public void ResetTransformAnimation()
    {
        GetComponent<RectTransform>().localScale = iniScale;
        GetComponent<RectTransform>().localPosition = iniPos;
    }

    /// <summary>
    /// A sound of -1 means "play the chosen option's own clip", and that happens only for options
    /// below 5; index 5 plays at 0.4 volume. Example: (-1, option 3) plays clip 3, (-1, option 8)
    /// plays nothing, and (5, any option) plays clip 5 more quietly.
    /// </summary>
    public void PlayAnimationSound(int sound)
    {
        if(chatU != null)
        {
            if(sound != -1)
            {
                if(sound == sound_in_index) chatU.PlayClip(sound, volume_in);
                else chatU.PlayClip(sound);
            }
            else
            {
                if(option < sound_in_index)
                    chatU.PlayClip(option);
            }
        }
        else
        {
            if(sound != -1)
            {
                if(sound == sound_in_index) chatR.PlayClip(sound, volume_in);
                else chatR.PlayClip(sound);
            }
            else
            {
                if(option < sound_in_index)
                    chatR.PlayClip(option);
            }
        }
    }



}
