/*
 * A plain text chat message. Decoding keeps the text in a private field exposed by GetMessage.
 * Encode builds the outgoing JSON from the current User, the clock, and the caller's id and text.
 */
using System;
using SimpleJSON;
using UnityEngine;


	public class ClanTextMessage : ClanMessage
	{
		private string message;


    public ClanTextMessage(JSONNode rawData) : base(rawData)
    {
        message = rawData["message"].Value;
    }

		public static string Encode(string id, string text)
		{
			JSONNode rawData = new JSONClass();
			int timestamp = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
			// The message id comes from the caller, unlike userID, userName and time.
			rawData.Add("id_message", new JSONData(id));
			rawData.Add("userID", new JSONData(User.id.ToString()));
			rawData.Add("userName", new JSONData(User.name.ToString()));
			rawData.Add("time", new JSONData(timestamp));
			rawData.Add("type", new JSONData(ChatMessageType.Text.ToString()));
			rawData.Add("message", new JSONData(text));
			return rawData.ToString();
		}

		public override string ToString()
		{
			// Appends the text on a new line after the base summary.
			return base.ToString() + "\nMessage: " + message;
		}

		public string GetMessage()
		{
			return message;
		}
	}
