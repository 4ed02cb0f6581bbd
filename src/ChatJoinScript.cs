/*
 * Shows a "user joined the clan" line with the name in capitals and a localized suffix. It has no
 * timer.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ChatJoinScript : ChatElementScript
{
    public Text messageLabel;

    public ClanJoinMessage message;

    public void Init(ClanJoinMessage message)
    {
        this.message = message;
        chatID = message.messageId;

        messageLabel.text = message.userName.ToUpper() + I18NDictionary.Get("chat", "user_joined", " SE HA UNIDO AL CLAN");
        messageType = ChatMessageType.JoinMessage;
    }
    /// <summary>
    /// Left empty, so join lines never show an elapsed time.
    /// </summary>
    public override void UpdateTimer()
    {
        
    }
}
