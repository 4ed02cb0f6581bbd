/*
 * Keeps the clan chat as one static list that every caller shares without needing a reference.
 * Before a message is appended, any older entry with the same messageId is removed, and each
 * addition is announced through ChatEventManager. Timestamp helpers scan the list to find the
 * newest time or to count messages newer than a given time. The two removal overloads each drop at
 * most one entry, matched by id alone or by id plus message kind.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class ClanChatManager : MonoBehaviour {

    /// <summary>
    /// Lista de últimos mensajes recibidos
    /// </summary>
    public static List<ClanMessage> messageList = new List<ClanMessage>();

    public static void AddMessage(ClanMessage message)
    {
        // Null is skipped, which covers the factory's null result for delete notices and unhandled
        // types.
        if (message != null)
        {
            // Removing first means a resent message with a known id moves to the end of the list
            // instead of appearing twice.
            RemoveMessageIfExists(message);
            messageList.Add(message);
            SendMessageAddedEvent(message);
        }
    }

    public static void SendMessageAddedEvent(ClanMessage message)
    {
        ChatEventManager.ClanMessageReceivedEvent(message);
    }

    public static void RemoveMessageIfExists(ClanMessage message)
    {
        // Only the first entry with a matching id is removed; any later duplicates stay.
        for (int i = 0; i < messageList.Count; i++)
        {
            if (messageList[i].messageId == message.messageId)
            {
                messageList.RemoveAt(i);
                break;
            }
        }
    }

    public static int GetLatestMessageTimestamp()
    {
        // Starts at 0, so an empty list returns 0, as does a list whose messages all carry time 0.
        // Example: times 100, 250 and 180 give 250.
        int timestamp = 0;
        for (int i = 0; i < messageList.Count; i++)
        {
            if (messageList[i].time > timestamp)
            {
                timestamp = messageList[i].time;
            }
        }
        return timestamp;
    }

    public static int GetNumMessagesAboveTimestamp(int timestamp)
    {
        int numMessages = 0;
        for (int i = 0; i < messageList.Count; i++)
        {
            // The comparison is strictly greater. With times 100, 250 and 180 and a timestamp of
            // 180, only the 250 message counts, giving 1.
            if (messageList[i].time > timestamp)
            {
                numMessages++;
            }
        }

        return numMessages;
    }

    public static void RemoveMessageIfExists(int id, ChatMessageType type)
    {
        for (int i = 0; i < messageList.Count; i++)
        {

            if (messageList[i].messageId == id)
            {
                // An entry is removed only when its id and its runtime class both match the
                // requested kind. An id match of another kind is passed over and the search goes
                // on. The is test also accepts subclasses. Kinds without a branch here, such as
                // DeleteMessage, remove nothing.
                if (type == ChatMessageType.JoinMessage && messageList[i] is ClanJoinMessage)
                {
                    messageList.RemoveAt(i);
                    break;
                }
                else if (type == ChatMessageType.LeaveMessage && messageList[i] is ClanLeaveMessage)
                {
                    messageList.RemoveAt(i);
                    break;
                }
                else if (type == ChatMessageType.JoinRequest && messageList[i] is ClanJoinRequest)
                {
                    messageList.RemoveAt(i);
                    break;
                }

                else if (type == ChatMessageType.Request && messageList[i] is ClanCardRequest)
                {
                    messageList.RemoveAt(i);
                    break;
                }
                else if (type == ChatMessageType.Text && messageList[i] is ClanTextMessage)
                {
                    messageList.RemoveAt(i);
                    break;
                }
                else if (type == ChatMessageType.ReplayMessage && messageList[i] is ClanReplayMessage)
                {
                    messageList.RemoveAt(i);
                    break;
                }
                else if (type == ChatMessageType.MatchRequest && messageList[i] is ClanMatchMessage)
                {
                    messageList.RemoveAt(i);
                    break;
                }
            }
        }
    }

    public static void DeleteAllMessages()
    {
        messageList.Clear();
    }
}
