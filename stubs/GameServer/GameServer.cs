// Stands in for the game's server: the HTTP listener on 127.0.0.1 that answers the client's
// Services.GetService calls (POST form-urlencoded to .../services/<service>/<op>) with JSON.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
    public class GameServer
    {
        HttpListener listener;
        Dispatcher dispatcher;
        string relay;

        public int Port { get; private set; }

        /// <summary>The base the client is pointed at; it appends "services/" itself.</summary>
        public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>
        /// Starts listening on 127.0.0.1:port (0 = any free loopback port), with the Photon relay beside it.
        /// stateFile, when given, keeps the players, clubs and replays across runs.
        /// </summary>
        public static GameServer Start(int port, string stateFile = null)
        {
            GameServer server = new GameServer();
            server.Port = port != 0 ? port : FreePort();
            server.dispatcher = new Dispatcher(GameData.Load(), server.Url, stateFile);
            server.listener = new HttpListener();
            server.listener.Prefixes.Add(server.Url);
            server.listener.Start();
            new Thread(server.Listen) { IsBackground = true, Name = "GameServer" }.Start();
            server.relay = "127.0.0.1:" + PhotonRelay.Start(0);
            Environment.SetEnvironmentVariable("GAME_PHOTON_RELAY", server.relay);
            return server;
        }

        public void Stop()
        {
            try { listener.Close(); } catch (Exception) { }
        }

        /// <summary>The game time a host ran (its waits) passes on the server's clock too.</summary>
        public void AdvanceClock(double seconds)
        {
            dispatcher.Advance(seconds);
        }

        /// <summary>The Photon relay drops its clients (a restart of the Photon server); they connect again.</summary>
        public void DropPhotonClients()
        {
            PhotonRelay.DropAll(int.Parse(relay.Substring(relay.LastIndexOf(':') + 1)));
        }

        /// <summary>The operators post a message of the day: the players see it when they next start the game.</summary>
        public void PostMessage(string title, string message)
        {
            dispatcher.PostMessage(title, message);
        }

        const string Picture = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==";

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        /// <summary>Answers 200 with the op's JSON; the op is the last two path segments.</summary>
        void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                string key = path.Length >= 2 ? path[path.Length - 2] + "/" + path[path.Length - 1] : path[0];
                Form form = new Form();
                ReadFields(context.Request.Url.Query.TrimStart('?'), form);
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    ReadFields(reader.ReadToEnd(), form);
                }
                // "relay" tells a host started with --server where the Photon relay listens; "clock?advance=S"
                // moves the clock on by the game time such a host ran.
                if (key == "clock") AdvanceClock(double.Parse(form.S("advance"), System.Globalization.CultureInfo.InvariantCulture));
                // "picture/<id>": the profile pictures that the Facebook stand-in's picture query points at
                // (GAME_FB_PICTURE_URL, set by the host): one plain image for every test identity.
                bool picture = key.StartsWith("picture/");
                byte[] body = picture ? Convert.FromBase64String(Picture)
                    : Encoding.UTF8.GetBytes(key == "relay" ? relay : key == "clock" ? string.Empty : dispatcher.Handle(key, form));
                response.ContentType = picture ? "image/png" : "application/json; charset=utf-8";
                response.StatusCode = 200;
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: " + e);
                try { response.StatusCode = 500; } catch (Exception) { }
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        /// <summary>Reads a=1&amp;b=2 fields; a field sent twice keeps its first value.</summary>
        static void ReadFields(string text, Form form)
        {
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string name = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
                if (!form.ContainsKey(name)) form[name] = value;
            }
        }
    }
}
