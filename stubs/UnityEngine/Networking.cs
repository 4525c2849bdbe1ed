// Stand-in for the Unity engine (part): UnityWebRequest (real HTTP on a background task) and WWWForm.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Sent as application/x-www-form-urlencoded.
    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();
        static CancellationTokenSource resetting = new CancellationTokenSource();

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        Task<(long code, byte[] body, string error)> task;
        AsyncOperation op;
        byte[] form;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST") { form = formData.data };

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public AsyncOperation SendWebRequest()
        {
            op = new AsyncOperation();
            var token = resetting.Token;
            task = Task.Run(() => Send(token));
            inFlight.Add(this);
            return op;
        }

        // GAME_SERVER takes the place of scheme, host and port of the game's own hosts (*.game.example).
        static Uri Address(string url)
        {
            var u = new Uri(url);
            if (!u.Host.EndsWith(".game.example", StringComparison.OrdinalIgnoreCase)) return u;
            string s = Environment.GetEnvironmentVariable("GAME_SERVER");
            var server = new Uri(string.IsNullOrEmpty(s) ? "http://127.0.0.1:5080" : s);
            return new UriBuilder(u) { Scheme = server.Scheme, Host = server.Host, Port = server.Port }.Uri;
        }

        async Task<(long, byte[], string)> Send(CancellationToken reset)
        {
            try
            {
                var msg = new HttpRequestMessage(new HttpMethod(method), Address(url));
                if (form != null)
                {
                    msg.Content = new ByteArrayContent(form);
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                foreach (var h in headers) msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var resp = await client.SendAsync(msg, reset);
                byte[] body = await resp.Content.ReadAsByteArrayAsync(reset);
                int code = (int)resp.StatusCode;
                return (code, body, code >= 400 ? "HTTP " + code + " " + resp.ReasonPhrase : null);
            }
            catch (HttpRequestException) { return (0, null, "connection failed"); }
            catch (Exception e) { return (0, null, e.Message); }
        }

        // Main thread, once a frame: finished requests become done.
        internal static void Poll()
        {
            foreach (var r in inFlight.ToArray())
            {
                if (!r.task.IsCompleted) continue;
                inFlight.Remove(r);
                var (code, body, err) = r.task.Result;
                r.responseCode = code;
                r.error = err;
                r.downloadHandler.data = body;
                r.op.isDone = true;
            }
        }
        internal static bool Busy => inFlight.Exists(r => !r.task.IsCompleted);
        internal static void Clear()
        {
            resetting.Cancel();
            resetting = new CancellationTokenSource();
            inFlight.Clear();
        }

        /// <summary>
        /// Does nothing here, while Unity's Dispose releases the request's native resources.
        /// </summary>
        public void Dispose() { }
    }
}
