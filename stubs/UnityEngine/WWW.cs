// Stands in for the Unity engine (plain, no rendering): WWW and WWWForm as real HTTP requests through
// HttpClient; a coroutine that yields a WWW resumes when the answer has arrived.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    }

    /// <summary>
    /// GET (new WWW(url)) or form-urlencoded POST (new WWW(url, form)), started at construction. error is null
    /// on success, else the transport error or the HTTP status; text is the body; texture a blank image.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<WWW> pending = new List<WWW>();

        readonly Task request;
        volatile bool finished;
        string body = "";
        string failure;
        Texture2D image;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            lock (pending) pending.Add(this);
            request = Send(url, form);
        }

        async Task Send(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null
                    ? await client.GetAsync(url).ConfigureAwait(false)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            finally
            {
                finished = true;
                lock (pending) pending.Remove(this);
            }
        }

        internal bool isDone { get { return finished; } }
        internal override bool keepWaiting { get { return !finished; } }

        public string text { get { return finished ? body : ""; } }
        public string error { get { return finished ? failure : null; } }

        public Texture2D texture
        {
            // As Unity: a failed download gives its 8x8 error texture.
            get { return image ?? (image = failure != null ? new Texture2D(8, 8) { name = "www error" } : new Texture2D(128, 128) { name = "www" }); }
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        /// <summary>Called between frames: while requests are out, wait up to 1 ms real time for one of them.</summary>
        internal static void WaitBriefly()
        {
            Task[] tasks;
            lock (pending)
            {
                if (pending.Count == 0) return;
                tasks = new Task[pending.Count];
                for (int i = 0; i < tasks.Length; i++) tasks[i] = pending[i].request ?? Task.CompletedTask;
            }
            Task.WaitAny(tasks, 1);
        }
    }
}
