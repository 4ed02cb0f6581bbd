/*
 * Turns a received JSON chat message into the matching ClanMessage subclass, chosen by its type
 * field. It also forwards the encoding of outgoing messages to the subclasses' Encode methods.
 * Delete notices are not built into objects; they are applied at once through ChatManager and
 * yield null, as do unhandled types.
 */
using UnityEngine;
using SimpleJSON;
using System;

public class ClanMessageFactory
{
	public static ClanMessage BuildChatMessage(JSONNode message)
	{
		// Enum.Parse ignores letter case here and throws if the name matches no ChatMessageType.
		ChatMessageType messageType = (ChatMessageType)Enum.Parse(typeof(ChatMessageType), message["type"].Value, true);
		switch (messageType)
		{
			case ChatMessageType.Text:
				return new ClanTextMessage(message);
			case ChatMessageType.Request:
				return new ClanCardRequest(message);
			case ChatMessageType.JoinRequest:
				return new ClanJoinRequest(message);
			case ChatMessageType.JoinMessage:
				return new ClanJoinMessage(message);
			case ChatMessageType.LeaveMessage:
				return new ClanLeaveMessage(message);
			case ChatMessageType.ReplayMessage:
				return new ClanReplayMessage(message);
			case ChatMessageType.MatchRequest:
				return new ClanMatchMessage(message);
			// type_to_delete is parsed case-sensitively, unlike type, and together with id_message
			// it names the entry to remove.
			case ChatMessageType.DeleteMessage:

                // Despues de llamar algunas veces a ResumeMatch en DuelManager, la referencia chatManager es null
                // Asi que chequeo si la referencia es null antes de llamar a este metodo
                if (ChatManager.instance != null)
				    ChatManager.instance.DeleteMessage((ChatMessageType)Enum.Parse(typeof(ChatMessageType), message["type_to_delete"].Value), Int32.Parse(message["id_message"].Value));
                
                return null;
		}
		return null;
	}

	public static string EncodeTextMessage(string id, string text)
	{
		return ClanTextMessage.Encode(id, text);
	}
	public static string EncodeRequestMessage(string idMessage, int id_card, int amount)
	{
		return ClanCardRequest.Encode(idMessage, id_card, amount);
	}
	/// <summary>
	/// Delegates to ClanJoinRequest.Encode.
	/// </summary>
	public static string EncodeDonationMessage(int id_user, int id_card)
	{
		return ClanJoinRequest.Encode(id_user, id_card);
	}

}
