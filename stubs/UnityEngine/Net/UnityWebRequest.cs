// Stand-in for the game engine's UnityEngine.Networking web requests (not the engine): real HTTP through .NET's
// HttpClient to whatever address the caller's URL names; file:// URLs and plain paths read the local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Runs each request once on a worker task. SendWebRequest starts Run, which either reads a
    /// local file or sends through the shared HttpClient. Run then records the code, headers, error
    /// and result, and sets the done flag last. The returned operation polls that flag each frame
    /// and completes on the main thread. Until then, the result, code, error and progress getters
    /// hide the fields behind the done flag.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> _responseHeaders;
        CancellationTokenSource _cancel;
        UnityWebRequestAsyncOperation _op;
        volatile bool _done;
        volatile bool _aborted;
        long _responseCode;
        string _error;
        Result _result = Result.InProgress;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds; 0 means no time limit.</summary>
        public int timeout { get; set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, "DELETE"); }
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, "HEAD"); }
        public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? "")); }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), null);
            if (formData != null)
            {
                byte[] data = formData.data;
                if (data.Length > 0) r.uploadHandler = new UploadHandlerRaw(data);
                foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
            }
            return r;
        }
        /// <summary>The string is URL-escaped and sent as a form body, as the engine does.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, "POST", new DownloadHandlerBuffer(), null);
            if (!string.IsNullOrEmpty(postData))
                r.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(WWW.EscapeURL(postData))) { contentType = "application/x-www-form-urlencoded" };
            return r;
        }
        public static string EscapeURL(string s) { return WWW.EscapeURL(s); }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            _requestHeaders[name] = value;
        }
        public Dictionary<string, string> GetResponseHeaders() { return _responseHeaders; }

        public bool isDone { get { return _done; } }
        public bool isNetworkError { get { return _done && (_result == Result.ConnectionError || _result == Result.DataProcessingError); } }
        public bool isHttpError { get { return _done && _result == Result.ProtocolError; } }
        public Result result { get { return _done ? _result : Result.InProgress; } }
        public long responseCode { get { return _done ? _responseCode : 0; } }
        public string error { get { return _done ? _error : null; } }
        /// <summary>
        /// Progress here jumps from 0 straight to 1 on completion, whereas the engine reports
        /// partial progress while the body arrives.
        /// </summary>
        public float downloadProgress { get { return _done ? 1f : 0f; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; a request can be sent only once");
            _op = new UnityWebRequestAsyncOperation(this);
            _cancel = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
            var token = _cancel.Token;
            Task.Run(() => Run(token));
            _op.Track();
            return _op;
        }
        [Obsolete("Use SendWebRequest()")]
        public AsyncOperation Send() { return SendWebRequest(); }

        public void Abort()
        {
            if (_done || _op == null) return;
            _aborted = true;
            try { _cancel.Cancel(); } catch (ObjectDisposedException) { }
        }

        public void Dispose()
        {
            Abort();
            if (downloadHandler != null) downloadHandler.Dispose();
            if (uploadHandler != null) uploadHandler.Dispose();
        }

        async Task Run(CancellationToken token)
        {
            try
            {
                if (IsLocal(url)) ReadLocal();
                else await RunHttp(token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                Fail(_aborted ? "Request aborted" : "Request timeout", Result.ConnectionError);
            }
            catch (Exception e)
            {
                var inner = e is HttpRequestException && e.InnerException != null ? e.InnerException : e;
                Fail(e is HttpRequestException ? "Cannot connect to destination host (" + inner.Message + ")" : e.Message, Result.ConnectionError);
            }
            finally
            {
                _done = true;
            }
        }

        void Fail(string message, Result r) { _error = message; _result = r; _responseCode = 0; }

        internal static bool IsLocal(string u)
        {
            if (string.IsNullOrEmpty(u)) return false;
            return u.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || !u.Contains("://");
        }
        internal static string LocalPath(string u)
        {
            if (!u.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return u;
            string p = u.Substring(5);
            while (p.StartsWith("//")) p = p.Substring(1);
            return Uri.UnescapeDataString(p);
        }

        void ReadLocal()
        {
            string path = LocalPath(url);
            if (File.Exists(path))
            {
                byte[] bytes = method == "HEAD" ? new byte[0] : File.ReadAllBytes(path);
                if (downloadHandler != null) downloadHandler.Receive(bytes, url);
                _result = Result.Success;
            }
            else if (Directory.Exists(path))
            {
                // A bundle on disk is a folder: there are no bytes, but the download handler may open it.
                if (downloadHandler != null) downloadHandler.Receive(new byte[0], url);
                _result = Result.Success;
            }
            else Fail("Cannot connect to destination host (no file at " + path + ")", Result.ConnectionError);
        }

        async Task RunHttp(CancellationToken token)
        {
            if (string.IsNullOrEmpty(url)) throw new InvalidOperationException("URL not set");
            using (var msg = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url))
            {
                string contentType = null;
                foreach (var h in _requestHeaders)
                {
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
                    msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                if (uploadHandler != null && uploadHandler.data != null)
                {
                    var content = new ByteArrayContent(uploadHandler.data);
                    string ct = contentType ?? uploadHandler.contentType ?? "application/octet-stream";
                    content.Headers.TryAddWithoutValidation("Content-Type", ct);
                    foreach (var h in _requestHeaders)
                        if (!string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase) && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                            content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    msg.Content = content;
                }
                using (var resp = await client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in resp.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
                    byte[] body = await resp.Content.ReadAsByteArrayAsync(token).ConfigureAwait(false);
                    _responseHeaders = headers;
                    _responseCode = (int)resp.StatusCode;
                    _reason = resp.ReasonPhrase;
                    if (downloadHandler != null && method != "HEAD") downloadHandler.Receive(body, url);
                    if (_responseCode >= 400) { _error = "HTTP/1.1 " + _responseCode + " " + resp.ReasonPhrase; _result = Result.ProtocolError; }
                    else _result = Result.Success;
                }
            }
        }
        string _reason;
        internal string reasonPhrase { get { return _reason; } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        public override bool isDone { get { Check(); return base.isDone; } }
        public override float progress { get { return isDone ? 1f : webRequest.downloadProgress; } }

        // Checked once per frame while the request is in flight, so that completion is reported on the main thread.
        void Check() { if (!doneFlag && webRequest.isDone) { Player.OnFrame -= Check; Complete(); } }
        internal void Track() { Player.OnFrame += Check; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] _data;
        internal virtual void Receive(byte[] bytes, string fromUrl) { _data = bytes; }
        /// <summary>Null until a body has been received; an empty body also reads as null.</summary>
        public byte[] data { get { return _data != null && _data.Length > 0 ? _data : null; } }
        public string text { get { var d = data; return d == null ? "" : Encoding.UTF8.GetString(d); } }
        public bool isDone { get { return _data != null; } }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer() { }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
