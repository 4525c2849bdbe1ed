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
    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }
    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();
        static CancellationTokenSource resetting = new CancellationTokenSource();

        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        Task<(long code, byte[] body, string error)> task;
        UnityWebRequestAsyncOperation op;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST")
        {
            downloadHandler = new DownloadHandlerBuffer(),
            uploadHandler = new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" },
        };

        public void SetRequestHeader(string name, string value) => headers.Add(new KeyValuePair<string, string>(name, value));

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            op = new UnityWebRequestAsyncOperation { webRequest = this };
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
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(reset);
                if (timeout > 0) cts.CancelAfter(timeout * 1000);
                var msg = new HttpRequestMessage(new HttpMethod(method), Address(url));
                if (uploadHandler != null)
                {
                    msg.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    if (uploadHandler.contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var h in headers)
                    if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                    {
                        msg.Content.Headers.Remove(h.Key);
                        msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                using var resp = await client.SendAsync(msg, cts.Token);
                byte[] body = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                int code = (int)resp.StatusCode;
                return (code, body, code >= 400 ? "HTTP/1.1 " + code + " " + resp.ReasonPhrase : null);
            }
            catch (OperationCanceledException) { return (0, null, "Request timeout"); }
            catch (HttpRequestException) { return (0, null, "Cannot connect to destination host"); }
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
                if (r.downloadHandler != null) r.downloadHandler.data = body;
                r.isDone = r.op.isDone = true;
            }
        }
        internal static bool Busy => inFlight.Exists(r => !r.task.IsCompleted);
        internal static void Clear()
        {
            resetting.Cancel();
            resetting = new CancellationTokenSource();
            inFlight.Clear();
        }

        public void Dispose() { }
    }
}
