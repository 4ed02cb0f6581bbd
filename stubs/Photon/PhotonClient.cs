// PUN client stand-in: the connection behind PhotonNetwork. It talks to the Photon relay stand-in
// (stubs/GameServer/PhotonRelay.cs) over loopback TCP with one JSON object per line (protocol:
// see PhotonRelay.cs). A socket thread only reads lines into a queue; a hidden dispatcher
// MonoBehaviour on a DontDestroyOnLoad GameObject drains that queue in its Update, so every state
// change, PunBehaviour callback and OnEventCall happens on the main thread inside the frame loop.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using Photon;
using UnityEngine;

namespace PhotonStandIn
{
    internal static class PhotonClient
    {
        private const string AddressVariable = "GAME_PHOTON_RELAY";
        private const int ConnectTimeoutMs = 3000;

        private enum State { Disconnected, Connecting, Connected }

        private struct Inbound
        {
            public int Generation;
            public JsonObject Message;
        }

        private static readonly ConcurrentQueue<Inbound> inbox = new ConcurrentQueue<Inbound>();
        private static readonly object writeLock = new object();
        private static int generation;
        private static State state = State.Disconnected;
        private static bool connectCalled;
        private static TcpClient tcp;
        private static StreamWriter writer;
        private static PhotonDispatcher dispatcher;

        internal static bool queueRunning = true;
        internal static Room room;
        internal static readonly PhotonPlayer localPlayer = new PhotonPlayer(true, -1, string.Empty);

        internal static bool IsConnected
        {
            get
            {
                EnsureDispatcher();
                return state == State.Connected;
            }
        }

        internal static PhotonPlayer[] OtherPlayers()
        {
            if (room == null)
            {
                return new PhotonPlayer[0];
            }
            List<PhotonPlayer> others = new List<PhotonPlayer>();
            foreach (PhotonPlayer p in room.players.Values)
            {
                if (!p.isLocal)
                {
                    others.Add(p);
                }
            }
            return others.ToArray();
        }

        // ---- operations (main thread) ------------------------------------------------------

        internal static bool Connect(string caller, bool first)
        {
            if (!first && !connectCalled)
            {
                Debug.LogWarning(caller + " failed. It seems the client wasn't connected before.");
                return false;
            }
            if (state != State.Disconnected)
            {
                Debug.LogWarning(caller + " failed. Can only connect while disconnected. Current state: " + state);
                return false;
            }
            string address = Environment.GetEnvironmentVariable(AddressVariable);
            string host;
            int port;
            if (!ParseAddress(address, out host, out port))
            {
                Debug.LogError(caller + " failed: the Photon relay address (" + AddressVariable + "=\"127.0.0.1:PORT\") is not set.");
                return false;
            }
            connectCalled = true;
            EnsureDispatcher();
            CloseSocket();
            int gen = ++generation;
            state = State.Connecting;
            room = null;
            localPlayer.actorId = -1;
            try
            {
                TcpClient client = new TcpClient();
                client.NoDelay = true;
                // Blocks the main thread for up to three seconds while the socket connects; PUN's
                // connect calls return at once and connect in the background.
                if (!client.ConnectAsync(host, port).Wait(ConnectTimeoutMs))
                {
                    client.Close();
                    throw new IOException("timed out");
                }
                NetworkStream stream = client.GetStream();
                lock (writeLock)
                {
                    tcp = client;
                    writer = new StreamWriter(stream, new UTF8Encoding(false));
                    writer.NewLine = "\n";
                    writer.AutoFlush = true;
                }
                StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                Thread thread = new Thread(() => ReadLoop(reader, gen));
                thread.IsBackground = true;
                thread.Name = "Photon stand-in reader";
                thread.Start();
            }
            catch (Exception e)
            {
                Debug.Log("Photon stand-in: cannot reach the relay at " + address + ": " + e.GetBaseException().Message);
                CloseSocket();
                Post(gen, "_closed");
                return true;
            }

            JsonObject hello = Msg("hello");
            hello["userId"] = PhotonNetwork.AuthValues != null && PhotonNetwork.AuthValues.UserId != null ? PhotonNetwork.AuthValues.UserId : string.Empty;
            hello["nick"] = localPlayer.NickName;
            hello["props"] = PhotonCodec.Encode(localPlayer.CustomProperties);
            Send(hello);
            return true;
        }

        internal static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
        {
            if (!ReadyForMatchmaking("CreateRoom"))
            {
                return false;
            }
            if (options == null)
            {
                options = new RoomOptions();
            }
            JsonObject m = Msg("create");
            m["room"] = roomName;
            m["max"] = (int)options.MaxPlayers;
            m["open"] = options.IsOpen;
            m["visible"] = options.IsVisible;
            AddLobby(m, lobby);
            JsonObject lobbyProps = new JsonObject();
            if (options.CustomRoomProperties != null && options.CustomRoomPropertiesForLobby != null)
            {
                foreach (string key in options.CustomRoomPropertiesForLobby)
                {
                    if (key != null && options.CustomRoomProperties.ContainsKey(key))
                    {
                        lobbyProps[key] = PhotonCodec.Encode(options.CustomRoomProperties[key]);
                    }
                }
            }
            m["lobbyProps"] = lobbyProps;
            return Send(m);
        }

        internal static bool JoinRoom(string roomName)
        {
            if (!ReadyForMatchmaking("JoinRoom"))
            {
                return false;
            }
            if (string.IsNullOrEmpty(roomName))
            {
                Debug.LogError("JoinRoom failed. A roomname is required.");
                return false;
            }
            JsonObject m = Msg("join");
            m["room"] = roomName;
            return Send(m);
        }

        internal static bool JoinRandomRoom(Hashtable expected, byte expectedMaxPlayers, TypedLobby lobby, string sqlFilter)
        {
            if (!ReadyForMatchmaking("JoinRandomRoom"))
            {
                return false;
            }
            JsonObject m = Msg("joinRandom");
            m["max"] = (int)expectedMaxPlayers;
            AddLobby(m, lobby);
            m["sql"] = sqlFilter;
            JsonObject expectedProps = new JsonObject();
            if (expected != null)
            {
                foreach (KeyValuePair<object, object> pair in expected)
                {
                    if (pair.Key is string)
                    {
                        expectedProps[(string)pair.Key] = PhotonCodec.Encode(pair.Value);
                    }
                }
            }
            m["expected"] = expectedProps;
            return Send(m);
        }

        internal static bool LeaveRoom()
        {
            if (room == null)
            {
                Debug.LogWarning("PhotonNetwork.room is null. You don't have to call LeaveRoom() when you're not in one.");
                return false;
            }
            // The room is dropped before the relay answers, and OnLeftRoom is never raised; PUN
            // raises OnLeftRoom once the room is left.
            room = null;
            localPlayer.actorId = -1;
            return Send(Msg("leave"));
        }

        internal static bool RaiseEvent(byte eventCode, object content)
        {
            if (room == null || state != State.Connected)
            {
                Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room.");
                return false;
            }
            if (eventCode >= 200)
            {
                Debug.LogWarning("RaiseEvent() failed. Event codes 200 and up are reserved.");
                return false;
            }
            JsonNode encoded;
            try
            {
                encoded = PhotonCodec.Encode(content);
            }
            catch (Exception e)
            {
                Debug.LogError("RaiseEvent() failed: " + e.Message);
                return false;
            }
            JsonObject m = Msg("event");
            m["code"] = (int)eventCode;
            m["content"] = encoded;
            return Send(m);
        }

        internal static void SendRoomState(Room target, string field, bool value)
        {
            if (target != room || room == null)
            {
                Debug.LogWarning("Can't set " + field + " of a room you are not in.");
                return;
            }
            JsonObject m = Msg("setRoom");
            m[field] = value;
            Send(m);
        }

        internal static void SendLocalProperties()
        {
            if (state == State.Disconnected)
            {
                return; // sent with the next hello
            }
            JsonObject m = Msg("setProps");
            m["props"] = PhotonCodec.Encode(localPlayer.CustomProperties);
            Send(m);
        }

        private static bool ReadyForMatchmaking(string operation)
        {
            if (state != State.Connected)
            {
                Debug.LogError(operation + " failed. Client is not connected to the Photon relay. Wait for OnJoinedLobby.");
                return false;
            }
            if (room != null)
            {
                Debug.LogError(operation + " failed. Client is in a room already; leave it first.");
                return false;
            }
            return true;
        }

        private static void AddLobby(JsonObject m, TypedLobby lobby)
        {
            m["lobby"] = lobby == null ? string.Empty : lobby.name;
            m["lobbyType"] = lobby == null ? 0 : (int)lobby.type;
        }

        private static JsonObject Msg(string op)
        {
            JsonObject m = new JsonObject();
            m["op"] = op;
            return m;
        }

        private static bool Send(JsonObject message)
        {
            EnsureDispatcher();
            string line = message.ToJsonString();
            lock (writeLock)
            {
                if (writer == null)
                {
                    return false;
                }
                try
                {
                    writer.WriteLine(line);
                    return true;
                }
                catch (Exception)
                {
                    // The reader thread sees the closed socket and reports the disconnect.
                    CloseSocketLocked();
                    return false;
                }
            }
        }

        private static void CloseSocket()
        {
            lock (writeLock)
            {
                CloseSocketLocked();
            }
        }

        private static void CloseSocketLocked()
        {
            if (tcp != null)
            {
                try { tcp.Close(); } catch (Exception) { }
            }
            tcp = null;
            writer = null;
        }

        private static bool ParseAddress(string address, out string host, out int port)
        {
            host = null;
            port = 0;
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            int colon = address.Trim().LastIndexOf(':');
            if (colon <= 0)
            {
                return false;
            }
            host = address.Trim().Substring(0, colon);
            return int.TryParse(address.Trim().Substring(colon + 1), out port) && port > 0 && port < 65536;
        }

        // ---- socket thread -----------------------------------------------------------------

        private static void ReadLoop(StreamReader reader, int gen)
        {
            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length == 0)
                    {
                        continue;
                    }
                    JsonObject m = JsonNode.Parse(line) as JsonObject;
                    if (m != null)
                    {
                        inbox.Enqueue(new Inbound { Generation = gen, Message = m });
                    }
                }
            }
            catch (Exception)
            {
            }
            Post(gen, "_closed");
        }

        private static void Post(int gen, string op)
        {
            inbox.Enqueue(new Inbound { Generation = gen, Message = Msg(op) });
        }

        // ---- main thread: dispatch ---------------------------------------------------------

        /// <summary>Makes the dispatcher at connect time, and again if it was destroyed while connected.</summary>
        private static void EnsureDispatcher()
        {
            if (dispatcher == null && (state != State.Disconnected || !inbox.IsEmpty || connectCalled))
            {
                GameObject go = new GameObject("PhotonMono");
                UnityEngine.Object.DontDestroyOnLoad(go);
                dispatcher = go.AddComponent<PhotonDispatcher>();
            }
        }

        internal static void Dispatch()
        {
            Inbound item;
            while (queueRunning && inbox.TryDequeue(out item))
            {
                if (item.Generation != generation)
                {
                    continue; // from an earlier connection
                }
                try
                {
                    Handle(item.Message);
                }
                catch (Exception e)
                {
                    Debug.LogError("Photon stand-in: " + e);
                }
            }
        }

        private static void Handle(JsonObject m)
        {
            string op = (string)m["op"];
            switch (op)
            {
                case "welcome":
                    state = State.Connected;
                    // OnConnectedToPhoton and OnJoinedLobby come together on every welcome,
                    // whatever autoJoinLobby says; OnConnectedToMaster, which PUN raises when it
                    // does not join the lobby automatically, never comes.
                    Raise(b => b.OnConnectedToPhoton());
                    Raise(b => b.OnJoinedLobby());
                    break;

                case "joined":
                    {
                        JsonObject r = m["room"].AsObject();
                        Room joined = new Room((string)r["name"], (int)r["max"], (bool)r["open"], (bool)r["visible"]);
                        int actor = (int)r["actor"];
                        localPlayer.actorId = actor;
                        joined.players[actor] = localPlayer;
                        foreach (JsonNode p in r["players"].AsArray())
                        {
                            if ((int)p["actor"] != actor)
                            {
                                PhotonPlayer remote = ReadPlayer(p.AsObject());
                                joined.players[remote.actorId] = remote;
                            }
                        }
                        room = joined;
                        if ((bool)m["created"])
                        {
                            Raise(b => b.OnCreatedRoom());
                        }
                        Raise(b => b.OnJoinedRoom());
                    }
                    break;

                case "createFailed":
                    Raise(b => b.OnPhotonCreateRoomFailed(CodeAndMessage(m)));
                    break;

                case "joinFailed":
                    Raise(b => b.OnPhotonJoinRoomFailed(CodeAndMessage(m)));
                    break;

                case "randomFailed":
                    Raise(b => b.OnPhotonRandomJoinFailed(CodeAndMessage(m)));
                    break;

                case "left":
                    if (state == State.Connected && room == null)
                    {
                        Raise(b => b.OnJoinedLobby()); // back in the lobby, as PUN's autoJoinLobby does
                    }
                    break;

                case "playerJoined":
                    if (room != null)
                    {
                        PhotonPlayer newPlayer = ReadPlayer(m["player"].AsObject());
                        room.players[newPlayer.actorId] = newPlayer;
                        Raise(b => b.OnPhotonPlayerConnected(newPlayer));
                    }
                    break;

                case "playerLeft":
                    if (room != null)
                    {
                        PhotonPlayer gone;
                        int actor = (int)m["actor"];
                        if (room.players.TryGetValue(actor, out gone) && !gone.isLocal)
                        {
                            room.players.Remove(actor);
                            Raise(b => b.OnPhotonPlayerDisconnected(gone));
                        }
                    }
                    break;

                case "playerProps":
                    if (room != null)
                    {
                        PhotonPlayer target;
                        if (room.players.TryGetValue((int)m["actor"], out target) && !target.isLocal)
                        {
                            target.ReplaceProperties(PhotonCodec.Decode(m["props"]) as Hashtable);
                        }
                    }
                    break;

                case "roomState":
                    if (room != null)
                    {
                        if (m["open"] != null) room.isOpen = (bool)m["open"];
                        if (m["visible"] != null) room.isVisible = (bool)m["visible"];
                    }
                    break;

                case "event":
                    if (room != null && PhotonNetwork.OnEventCall != null)
                    {
                        byte code = (byte)(int)m["code"];
                        object content = PhotonCodec.Decode(m["content"]);
                        int sender = (int)m["sender"];
                        try
                        {
                            PhotonNetwork.OnEventCall(code, content, sender);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.ToString());
                        }
                    }
                    break;

                // Also ends a connection that drops after it was established; OnConnectionFail,
                // which PUN raises in that case before OnDisconnectedFromPhoton, is never called.
                case "_closed":
                    CloseSocket();
                    state = State.Disconnected;
                    room = null;
                    localPlayer.actorId = -1;
                    Raise(b => b.OnDisconnectedFromPhoton());
                    break;
            }
        }

        private static PhotonPlayer ReadPlayer(JsonObject p)
        {
            PhotonPlayer player = new PhotonPlayer(false, (int)p["actor"], (string)p["nick"]);
            player.userId = (string)p["userId"];
            player.ReplaceProperties(PhotonCodec.Decode(p["props"]) as Hashtable);
            return player;
        }

        private static object[] CodeAndMessage(JsonObject m)
        {
            return new object[] { (short)(int)m["code"], (string)m["msg"] };
        }

        /// <summary>Calls a PunBehaviour callback on every live PunBehaviour.</summary>
        private static void Raise(Action<PunBehaviour> callback)
        {
            // Only PunBehaviour subclasses that FindObjectsOfType returns get callbacks; PUN sends
            // them by method name to any MonoBehaviour declaring the method.
            PunBehaviour[] behaviours = UnityEngine.Object.FindObjectsOfType<PunBehaviour>();
            if (behaviours == null)
            {
                return;
            }
            foreach (PunBehaviour behaviour in behaviours)
            {
                if (behaviour == null)
                {
                    continue;
                }
                try
                {
                    callback(behaviour);
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }
    }

    /// <summary>Hidden helper on a DontDestroyOnLoad GameObject: drains the incoming queue each frame.</summary>
    internal class PhotonDispatcher : MonoBehaviour
    {
        private void Update()
        {
            PhotonClient.Dispatch();
        }
    }
}
