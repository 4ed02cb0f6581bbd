/*
 * Base for chat entries; subclasses refresh their time label in UpdateTimer.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class ChatElementScript : MonoBehaviour {
	public int chatID;
    public ChatMessageType messageType;
    public int timestamp;
    public Text time;

    public abstract void UpdateTimer ();
}
