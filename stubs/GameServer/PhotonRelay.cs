// Photon relay stand-in: stands in for Photon's cloud (master server, lobby and game servers) for
// the PUN client stand-in in stubs/Photon. It listens on 127.0.0.1 only, keeps the rooms (name,
// max players, open, visible, lobby and its lobby-listed properties, players with their actor
// numbers, user ids and custom properties) and forwards events, in order, to the other players.
//
// Protocol: TCP, UTF-8, one JSON object per line, each with an "op". Values that Photon would
// serialise (events, player properties, lobby properties) are typed JSON written by the client
// (stubs/Photon/PhotonCodec.cs: null or [tag, value]); the relay carries them as they are and only
// reads the lobby properties to run the SQL lobby filter.
//   client -> relay
//     {"op":"hello","userId":s,"nick":s,"props":P}                     -> welcome
//     {"op":"create","room":s|null,"max":n,"open":b,"visible":b,"lobby":s,"lobbyType":n,"lobbyProps":{"C0":V,..}}
//                                                                      -> joined(created) | createFailed
//     {"op":"join","room":s}                                           -> joined | joinFailed
//     {"op":"joinRandom","max":n,"lobby":s,"lobbyType":n,"sql":s|null,"expected":{"C0":V,..}}
//                                                                      -> joined | randomFailed
//     {"op":"leave"}                                                   -> left
//     {"op":"setRoom","open":b} / {"op":"setRoom","visible":b}         (others get roomState)
//     {"op":"setProps","props":P}   (the player's whole property table; others get playerProps)
//     {"op":"event","code":n,"content":V}                              (others get event)
//   relay -> client
//     {"op":"welcome"}
//     {"op":"joined","created":b,"room":{"name":s,"max":n,"open":b,"visible":b,"actor":n,"players":[PLAYER,..]}}
//     {"op":"createFailed"|"joinFailed"|"randomFailed","code":n,"msg":s}   (Photon's error codes)
//     {"op":"left"}
//     {"op":"playerJoined","player":PLAYER}    {"op":"playerLeft","actor":n}
//     {"op":"playerProps","actor":n,"props":P}  {"op":"roomState","open":b,"visible":b}
//     {"op":"event","code":n,"sender":n,"content":V}
//   PLAYER = {"actor":n,"userId":s,"nick":s,"props":P}
// A closed connection leaves its room; the others get playerLeft. Empty rooms are removed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServerStandIn
{
    public static class PhotonRelay
    {
        /// <summary>Starts a relay on 127.0.0.1:port (0 = a free port) and returns the port.</summary>
        public static int Start(int port)
        {
            Relay relay = new Relay();
            port = relay.Start(port);
            lock (relays) relays[port] = relay;
            return port;
        }

        /// <summary>The relay on that port drops every client, as a restarting Photon server would.</summary>
        public static void DropAll(int port)
        {
            Relay relay;
            lock (relays) relays.TryGetValue(port, out relay);
            if (relay != null) relay.DropAll();
        }

        private static readonly Dictionary<int, Relay> relays = new Dictionary<int, Relay>();

        private const short ErrGameIdAlreadyExists = 32766;
        private const short ErrGameDoesNotExist = 32758;
        private const short ErrGameClosed = 32764;
        private const short ErrGameFull = 32765;
        private const short ErrNoRandomMatchFound = 32760;

        private sealed class Relay
        {
            private readonly object gate = new object();
            private readonly List<RoomState> rooms = new List<RoomState>();
            private readonly List<Conn> conns = new List<Conn>();
            private TcpListener listener;
            private int nextConnId;

            public int Start(int port)
            {
                listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                Thread accept = new Thread(AcceptLoop);
                accept.IsBackground = true;
                accept.Name = "Photon relay accept";
                accept.Start();
                return ((IPEndPoint)listener.LocalEndpoint).Port;
            }

            private void AcceptLoop()
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = listener.AcceptTcpClient();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    client.NoDelay = true;
                    Conn conn = new Conn(Interlocked.Increment(ref nextConnId), client);
                    lock (gate) conns.Add(conn);
                    Thread reader = new Thread(() => ReadLoop(conn));
                    reader.IsBackground = true;
                    reader.Name = "Photon relay connection " + conn.Id;
                    reader.Start();
                }
            }

            private void ReadLoop(Conn conn)
            {
                try
                {
                    StreamReader reader = new StreamReader(conn.Client.GetStream(), new UTF8Encoding(false));
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Length == 0)
                        {
                            continue;
                        }
                        JsonObject m = JsonNode.Parse(line) as JsonObject;
                        if (m == null)
                        {
                            continue;
                        }
                        lock (gate)
                        {
                            Handle(conn, m);
                        }
                    }
                }
                catch (Exception)
                {
                }
                lock (gate)
                {
                    Leave(conn);
                    conns.Remove(conn);
                }
                conn.Close();
            }

            public void DropAll()
            {
                lock (gate)
                {
                    foreach (Conn conn in conns) conn.Client.Close();
                }
            }

            private void Handle(Conn conn, JsonObject m)
            {
                switch (Str(m["op"]))
                {
                    case "hello":
                        conn.UserId = Str(m["userId"]) ?? string.Empty;
                        conn.Nick = Str(m["nick"]) ?? string.Empty;
                        conn.Props = Clone(m["props"]);
                        conn.Send(Msg("welcome"));
                        break;

                    case "setProps":
                        // Photon's server merges the sent keys into the player's stored properties
                        // and removes keys whose value is null; here the table that arrives
                        // replaces the stored one outright, and other players get that whole
                        // table.
                        conn.Props = Clone(m["props"]);
                        if (conn.Room != null)
                        {
                            JsonObject note = Msg("playerProps");
                            note["actor"] = conn.Actor;
                            note["props"] = Clone(conn.Props);
                            SendToOthers(conn, note);
                        }
                        break;

                    case "create":
                        {
                            string name = Str(m["room"]);
                            if (string.IsNullOrEmpty(name))
                            {
                                name = Guid.NewGuid().ToString("N");
                            }
                            if (Find(name) != null)
                            {
                                conn.Send(Failure("createFailed", ErrGameIdAlreadyExists, "A game with the specified id already exist."));
                                break;
                            }
                            Leave(conn);
                            RoomState room = new RoomState();
                            room.Name = name;
                            room.MaxPlayers = Int(m["max"]);
                            room.IsOpen = Bool(m["open"], true);
                            room.IsVisible = Bool(m["visible"], true);
                            room.Lobby = Str(m["lobby"]) ?? string.Empty;
                            room.LobbyType = Int(m["lobbyType"]);
                            JsonObject lobbyProps = m["lobbyProps"] as JsonObject;
                            if (lobbyProps != null)
                            {
                                foreach (KeyValuePair<string, JsonNode> pair in lobbyProps)
                                {
                                    room.LobbyProps[pair.Key] = TypedValue(pair.Value);
                                }
                            }
                            rooms.Add(room);
                            Join(conn, room, true);
                        }
                        break;

                    case "join":
                        {
                            RoomState room = Find(Str(m["room"]));
                            if (room == null || room == conn.Room)
                            {
                                conn.Send(Failure("joinFailed", ErrGameDoesNotExist, "Game does not exist"));
                            }
                            else if (!room.IsOpen)
                            {
                                conn.Send(Failure("joinFailed", ErrGameClosed, "Game closed"));
                            }
                            else if (room.IsFull)
                            {
                                conn.Send(Failure("joinFailed", ErrGameFull, "Game full"));
                            }
                            else
                            {
                                Leave(conn);
                                Join(conn, room, false);
                            }
                        }
                        break;

                    case "joinRandom":
                        {
                            string lobby = Str(m["lobby"]) ?? string.Empty;
                            int lobbyType = Int(m["lobbyType"]);
                            int max = Int(m["max"]);
                            JsonObject expected = m["expected"] as JsonObject;
                            SqlFilter filter = SqlFilter.Parse(Str(m["sql"]));
                            RoomState found = null;
                            foreach (RoomState room in rooms)
                            {
                                if (room == conn.Room || !room.IsOpen || !room.IsVisible || room.IsFull
                                    || room.Lobby != lobby || room.LobbyType != lobbyType
                                    || (max > 0 && room.MaxPlayers != max)
                                    || !MatchesExpected(room, expected) || !filter.Matches(room.LobbyProps))
                                {
                                    continue;
                                }
                                found = room;
                                break;
                            }
                            if (found == null)
                            {
                                conn.Send(Failure("randomFailed", ErrNoRandomMatchFound, "No match found"));
                            }
                            else
                            {
                                Leave(conn);
                                Join(conn, found, false);
                            }
                        }
                        break;

                    case "leave":
                        Leave(conn);
                        conn.Send(Msg("left"));
                        break;

                    case "setRoom":
                        if (conn.Room != null)
                        {
                            if (m["open"] != null) conn.Room.IsOpen = Bool(m["open"], true);
                            if (m["visible"] != null) conn.Room.IsVisible = Bool(m["visible"], true);
                            JsonObject state = Msg("roomState");
                            state["open"] = conn.Room.IsOpen;
                            state["visible"] = conn.Room.IsVisible;
                            SendToOthers(conn, state);
                        }
                        break;

                    case "event":
                        if (conn.Room != null)
                        {
                            // Photon's RaiseEvent can send to all players including the sender, to
                            // the master client only, or to chosen actors, and can cache events
                            // for players who join later. This relay always sends each event to
                            // every other player in the room and keeps none.
                            JsonObject ev = Msg("event");
                            ev["code"] = Int(m["code"]);
                            ev["sender"] = conn.Actor;
                            ev["content"] = Clone(m["content"]);
                            SendToOthers(conn, ev);
                        }
                        break;
                }
            }

            private void Join(Conn conn, RoomState room, bool created)
            {
                conn.Room = room;
                conn.Actor = room.NextActor++;
                JsonObject note = Msg("playerJoined");
                note["player"] = PlayerNode(conn);
                SendToOthers(conn, note);
                room.Players.Add(conn);

                JsonArray players = new JsonArray();
                foreach (Conn p in room.Players)
                {
                    players.Add(PlayerNode(p));
                }
                JsonObject r = new JsonObject();
                r["name"] = room.Name;
                r["max"] = room.MaxPlayers;
                r["open"] = room.IsOpen;
                r["visible"] = room.IsVisible;
                r["actor"] = conn.Actor;
                r["players"] = players;
                JsonObject joined = Msg("joined");
                joined["created"] = created;
                joined["room"] = r;
                conn.Send(joined);
            }

            private void Leave(Conn conn)
            {
                RoomState room = conn.Room;
                if (room == null)
                {
                    return;
                }
                room.Players.Remove(conn);
                conn.Room = null;
                JsonObject note = Msg("playerLeft");
                note["actor"] = conn.Actor;
                foreach (Conn other in room.Players)
                {
                    other.Send(note);
                }
                conn.Actor = 0;
                if (room.Players.Count == 0)
                {
                    rooms.Remove(room);
                }
            }

            private void SendToOthers(Conn conn, JsonObject message)
            {
                if (conn.Room == null)
                {
                    return;
                }
                foreach (Conn other in conn.Room.Players)
                {
                    if (other != conn)
                    {
                        other.Send(message);
                    }
                }
            }

            private RoomState Find(string name)
            {
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }
                foreach (RoomState room in rooms)
                {
                    if (room.Name == name)
                    {
                        return room;
                    }
                }
                return null;
            }

            private static bool MatchesExpected(RoomState room, JsonObject expected)
            {
                if (expected == null)
                {
                    return true;
                }
                foreach (KeyValuePair<string, JsonNode> pair in expected)
                {
                    object have;
                    if (!room.LobbyProps.TryGetValue(pair.Key, out have) || SqlFilter.Compare(have, TypedValue(pair.Value)) != 0)
                    {
                        return false;
                    }
                }
                return true;
            }

            private static JsonObject PlayerNode(Conn conn)
            {
                JsonObject p = new JsonObject();
                p["actor"] = conn.Actor;
                p["userId"] = conn.UserId;
                p["nick"] = conn.Nick;
                p["props"] = Clone(conn.Props);
                return p;
            }
        }

        private sealed class Conn
        {
            public readonly int Id;
            public readonly TcpClient Client;
            public string UserId = string.Empty;
            public string Nick = string.Empty;
            public JsonNode Props;
            public RoomState Room;
            public int Actor;
            private readonly BlockingCollection<string> outbox = new BlockingCollection<string>();

            public Conn(int id, TcpClient client)
            {
                Id = id;
                Client = client;
                Thread writer = new Thread(WriteLoop);
                writer.IsBackground = true;
                writer.Name = "Photon relay writer " + id;
                writer.Start();
            }

            public void Send(JsonObject message)
            {
                try
                {
                    outbox.Add(message.ToJsonString());
                }
                catch (InvalidOperationException)
                {
                    // closed
                }
            }

            public void Close()
            {
                outbox.CompleteAdding();
            }

            private void WriteLoop()
            {
                try
                {
                    StreamWriter writer = new StreamWriter(Client.GetStream(), new UTF8Encoding(false));
                    writer.NewLine = "\n";
                    foreach (string line in outbox.GetConsumingEnumerable())
                    {
                        writer.WriteLine(line);
                        if (outbox.Count == 0)
                        {
                            writer.Flush();
                        }
                    }
                    writer.Flush();
                }
                catch (Exception)
                {
                }
                try { Client.Close(); } catch (Exception) { }
            }
        }

        private sealed class RoomState
        {
            public string Name;
            public int MaxPlayers;
            public bool IsOpen = true;
            public bool IsVisible = true;
            public string Lobby = string.Empty;
            public int LobbyType;
            public int NextActor = 1;
            public readonly Dictionary<string, object> LobbyProps = new Dictionary<string, object>();
            public readonly List<Conn> Players = new List<Conn>();

            public bool IsFull
            {
                get { return MaxPlayers > 0 && Players.Count >= MaxPlayers; }
            }
        }

        /// <summary>The SQL lobby filter of JoinRandomRoom, read plainly: comparisons
        /// (=, ==, &lt;&gt;, !=, &lt;, &lt;=, &gt;, &gt;=) of a lobby property (C0, C1, ...) with a number
        /// or a 'string', joined by AND, OR, NOT and parentheses. A term it cannot read counts as
        /// true; a filter it cannot read at all is ignored. A missing property compares false.</summary>
        private sealed class SqlFilter
        {
            private abstract class Node
            {
                public abstract bool Eval(Dictionary<string, object> props);
            }

            private sealed class Const : Node
            {
                public bool Value;
                public override bool Eval(Dictionary<string, object> props) { return Value; }
            }

            private sealed class Not : Node
            {
                public Node Inner;
                public override bool Eval(Dictionary<string, object> props) { return !Inner.Eval(props); }
            }

            private sealed class Both : Node
            {
                public Node Left, Right;
                public bool IsAnd;
                public override bool Eval(Dictionary<string, object> props)
                {
                    return IsAnd ? Left.Eval(props) && Right.Eval(props) : Left.Eval(props) || Right.Eval(props);
                }
            }

            private sealed class Cmp : Node
            {
                public string Property;
                public string Op;
                public object Literal;

                public override bool Eval(Dictionary<string, object> props)
                {
                    object have;
                    if (!props.TryGetValue(Property, out have) || have == null)
                    {
                        return false;
                    }
                    int? c = CompareOrNull(have, Literal);
                    if (c == null)
                    {
                        return Op == "<>" || Op == "!=";
                    }
                    switch (Op)
                    {
                        case "=": case "==": return c == 0;
                        case "<>": case "!=": return c != 0;
                        case "<": return c < 0;
                        case "<=": return c <= 0;
                        case ">": return c > 0;
                        case ">=": return c >= 0;
                    }
                    return true;
                }
            }

            private readonly Node root;
            private List<string> tokens;
            private int pos;

            private SqlFilter(Node root)
            {
                this.root = root;
            }

            public bool Matches(Dictionary<string, object> props)
            {
                return root == null || root.Eval(props);
            }

            public static SqlFilter Parse(string sql)
            {
                if (string.IsNullOrWhiteSpace(sql))
                {
                    return new SqlFilter(null);
                }
                SqlFilter parser = new SqlFilter(null);
                try
                {
                    parser.tokens = Tokenize(sql);
                    parser.pos = 0;
                    Node node = parser.ParseOr();
                    if (parser.pos != parser.tokens.Count)
                    {
                        return new SqlFilter(null);
                    }
                    return new SqlFilter(node);
                }
                catch (Exception)
                {
                    // Photon's server runs the filter in SQLite and fails the random join when the
                    // filter is malformed. Here a filter that cannot be read, or that leaves
                    // tokens unused, matches every room.
                    return new SqlFilter(null);
                }
            }

            public static int Compare(object a, object b)
            {
                int? c = CompareOrNull(a, b);
                return c ?? 1;
            }

            private static int? CompareOrNull(object a, object b)
            {
                if (a is double && b is double)
                {
                    return ((double)a).CompareTo((double)b);
                }
                if (a is string && b is string)
                {
                    return string.CompareOrdinal((string)a, (string)b);
                }
                return null;
            }

            private string Peek()
            {
                return pos < tokens.Count ? tokens[pos] : null;
            }

            private static bool IsWord(string token, string word)
            {
                return token != null && string.Equals(token, word, StringComparison.OrdinalIgnoreCase);
            }

            private Node ParseOr()
            {
                Node left = ParseAnd();
                while (IsWord(Peek(), "OR"))
                {
                    pos++;
                    left = new Both { Left = left, Right = ParseAnd(), IsAnd = false };
                }
                return left;
            }

            private Node ParseAnd()
            {
                Node left = ParseUnary();
                while (IsWord(Peek(), "AND"))
                {
                    pos++;
                    left = new Both { Left = left, Right = ParseUnary(), IsAnd = true };
                }
                return left;
            }

            private Node ParseUnary()
            {
                string t = Peek();
                if (IsWord(t, "NOT"))
                {
                    pos++;
                    return new Not { Inner = ParseUnary() };
                }
                if (t == "(")
                {
                    pos++;
                    Node inner = ParseOr();
                    if (Peek() != ")")
                    {
                        throw new FormatException("missing )");
                    }
                    pos++;
                    return inner;
                }
                return ParseComparison();
            }

            private Node ParseComparison()
            {
                int start = pos;
                if (pos + 3 <= tokens.Count)
                {
                    string a = tokens[pos], op = tokens[pos + 1], b = tokens[pos + 2];
                    if (IsOperator(op))
                    {
                        if (IsIdentifier(a) && IsLiteral(b))
                        {
                            pos += 3;
                            return new Cmp { Property = a, Op = op, Literal = LiteralValue(b) };
                        }
                        if (IsLiteral(a) && IsIdentifier(b))
                        {
                            pos += 3;
                            return new Cmp { Property = b, Op = Flip(op), Literal = LiteralValue(a) };
                        }
                    }
                }
                // A term this reader does not know: skip it up to the next AND / OR / ')' and count it true.
                int depth = 0;
                while (pos < tokens.Count)
                {
                    string t = tokens[pos];
                    if (depth == 0 && (t == ")" || IsWord(t, "AND") || IsWord(t, "OR")) && pos > start)
                    {
                        break;
                    }
                    if (t == "(") depth++;
                    if (t == ")") depth--;
                    if (depth < 0) throw new FormatException("unbalanced )");
                    pos++;
                }
                if (pos == start)
                {
                    throw new FormatException("empty term");
                }
                return new Const { Value = true };
            }

            private static bool IsOperator(string t)
            {
                return t == "=" || t == "==" || t == "<>" || t == "!=" || t == "<" || t == "<=" || t == ">" || t == ">=";
            }

            private static string Flip(string op)
            {
                switch (op)
                {
                    case "<": return ">";
                    case "<=": return ">=";
                    case ">": return "<";
                    case ">=": return "<=";
                }
                return op;
            }

            private static bool IsIdentifier(string t)
            {
                return (char.IsLetter(t[0]) || t[0] == '_') && !IsWord(t, "AND") && !IsWord(t, "OR") && !IsWord(t, "NOT");
            }

            private static bool IsLiteral(string t)
            {
                double d;
                return t[0] == '\'' || double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
            }

            private static object LiteralValue(string t)
            {
                if (t[0] == '\'')
                {
                    return t.Substring(1, t.Length - 2).Replace("''", "'");
                }
                return double.Parse(t, NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            private static List<string> Tokenize(string sql)
            {
                List<string> list = new List<string>();
                int i = 0;
                while (i < sql.Length)
                {
                    char c = sql[i];
                    if (char.IsWhiteSpace(c))
                    {
                        i++;
                    }
                    else if (c == '\'')
                    {
                        int j = i + 1;
                        while (true)
                        {
                            if (j >= sql.Length) throw new FormatException("unterminated string");
                            if (sql[j] == '\'')
                            {
                                if (j + 1 < sql.Length && sql[j + 1] == '\'') { j += 2; continue; }
                                break;
                            }
                            j++;
                        }
                        list.Add(sql.Substring(i, j - i + 1));
                        i = j + 1;
                    }
                    else if (char.IsDigit(c) || ((c == '-' || c == '+' || c == '.') && i + 1 < sql.Length && (char.IsDigit(sql[i + 1]) || sql[i + 1] == '.')))
                    {
                        int j = i + 1;
                        while (j < sql.Length && (char.IsDigit(sql[j]) || sql[j] == '.'))
                        {
                            j++;
                        }
                        list.Add(sql.Substring(i, j - i));
                        i = j;
                    }
                    else if (char.IsLetter(c) || c == '_')
                    {
                        int j = i + 1;
                        while (j < sql.Length && (char.IsLetterOrDigit(sql[j]) || sql[j] == '_'))
                        {
                            j++;
                        }
                        list.Add(sql.Substring(i, j - i));
                        i = j;
                    }
                    else if (i + 1 < sql.Length && (sql.Substring(i, 2) == "<=" || sql.Substring(i, 2) == ">=" || sql.Substring(i, 2) == "<>" || sql.Substring(i, 2) == "!=" || sql.Substring(i, 2) == "=="))
                    {
                        list.Add(sql.Substring(i, 2));
                        i += 2;
                    }
                    else
                    {
                        list.Add(c.ToString());
                        i++;
                    }
                }
                return list;
            }
        }

        // ---- small JSON helpers ----------------------------------------------------------------

        /// <summary>A typed value from the client (null or [tag, value]) as a number (double), a string or null.</summary>
        private static object TypedValue(JsonNode node)
        {
            JsonArray pair = node as JsonArray;
            if (pair == null || pair.Count != 2 || pair[1] == null)
            {
                return null;
            }
            switch (Str(pair[0]))
            {
                case "b": case "h": case "i": case "l": case "f": case "d":
                    return (double)pair[1];
                case "o":
                    return (bool)pair[1] ? 1.0 : 0.0;
                case "s":
                    return (string)pair[1];
            }
            return null;
        }

        private static JsonObject Msg(string op)
        {
            JsonObject m = new JsonObject();
            m["op"] = op;
            return m;
        }

        private static JsonObject Failure(string op, short code, string message)
        {
            JsonObject m = Msg(op);
            m["code"] = (int)code;
            m["msg"] = message;
            return m;
        }

        private static JsonNode Clone(JsonNode node)
        {
            return node == null ? null : node.DeepClone();
        }

        private static string Str(JsonNode node)
        {
            JsonValue v = node as JsonValue;
            string s;
            return v != null && v.TryGetValue(out s) ? s : null;
        }

        private static int Int(JsonNode node)
        {
            JsonValue v = node as JsonValue;
            int i;
            return v != null && v.TryGetValue(out i) ? i : 0;
        }

        private static bool Bool(JsonNode node, bool fallback)
        {
            JsonValue v = node as JsonValue;
            bool b;
            return v != null && v.TryGetValue(out b) ? b : fallback;
        }
    }
}
