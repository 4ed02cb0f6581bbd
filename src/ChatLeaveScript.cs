/*
 * Shows a "user left the clan" line with the name in capitals and a localized suffix. It has no
 * timer.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ChatLeaveScript : ChatElementScript
{
    public Text messageLabel;

    public ClanLeaveMessage message;

    public void Init(ClanLeaveMessage message)
    {
        this.message = message;
        chatID = message.messageId;
        messageLabel.text = message.userName.ToUpper() + I18NDictionary.Get("chat", "user_left", " HA ABANDONADO EL CLAN");
        messageType = ChatMessageType.LeaveMessage;
    }
    /// <summary>
    /// Left empty, so leave lines never show an elapsed time.
    /// </summary>
    public override void UpdateTimer()
    {
        
    }
}
