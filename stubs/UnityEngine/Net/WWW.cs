// Stand-in for the game engine's WWW and WWWForm (not the engine): WWW runs a real web request (or reads a local
// file) and is waited on as a custom yield instruction; WWWForm builds a real url-encoded or multipart body.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>
    /// WWW starts its request in the constructor and chooses POST whenever post data is given. It
    /// defaults that body's type to url-encoded unless the headers name one, and every getter then
    /// reads the finished request. WWWForm joins escaped name=value pairs with '&amp;' until any
    /// binary data is added. From then on it writes a multipart body, and the Content-Type its
    /// headers report carries the random boundary.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest _request;
        AssetBundle _bundle;
        bool _bundleTaken;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _request = new UnityWebRequest(url, postData != null ? "POST" : "GET", new DownloadHandlerBuffer(), postData != null ? new UploadHandlerRaw(postData) : null);
            if (postData != null && (headers == null || !headers.ContainsKey("Content-Type")))
                _request.uploadHandler.contentType = "application/x-www-form-urlencoded";
            if (headers != null) foreach (var h in headers) _request.SetRequestHeader(h.Key, h.Value);
            _request.SendWebRequest();
        }

        public string url { get { return _request.url; } }
        public bool isDone { get { return _request.isDone; } }
        public override bool keepWaiting { get { return !_request.isDone; } }
        public float progress { get { return _request.downloadProgress; } }

        /// <summary>Null when the request succeeded; otherwise what went wrong (an HTTP error reads like "404 Not Found").</summary>
        public string error
        {
            get
            {
                if (!_request.isDone) return null;
                if (_request.isNetworkError) return _request.error;
                if (_request.isHttpError) return _request.responseCode + " " + _request.reasonPhrase;
                return null;
            }
        }
        public byte[] bytes { get { if (!_request.isDone) return new byte[0]; return _request.downloadHandler.data ?? new byte[0]; } }
        public string text { get { return _request.isDone ? _request.downloadHandler.text : ""; } }
        public Dictionary<string, string> responseHeaders
        {
            get
            {
                var d = new Dictionary<string, string>();
                if (!_request.isDone) return d;
                var h = _request.GetResponseHeaders();
                if (h != null) foreach (var kv in h) d[kv.Key.ToUpperInvariant()] = kv.Value;
                if (_request.responseCode > 0) d["STATUS"] = "HTTP/1.1 " + _request.responseCode + " " + _request.reasonPhrase;
                return d;
            }
        }

        /// <summary>The downloaded image, or a blank 2x2 texture when there is none.</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                var b = _request.isDone ? _request.downloadHandler.data : null;
                if (b != null) t.LoadImage(b);
                return t;
            }
        }

        /// <summary>For a local path: the bundle folder it names (see AssetBundle). For a download: the bundle named like the URL's last segment.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!_request.isDone || _request.isNetworkError || _request.isHttpError) return null;
                if (!_bundleTaken)
                {
                    _bundleTaken = true;
                    _bundle = UnityWebRequest.IsLocal(url)
                        ? AssetBundle.LoadFromFile(UnityWebRequest.LocalPath(url))
                        : AssetBundle.LoadNamed(Path.GetFileName(new Uri(url).AbsolutePath));
                }
                return _bundle;
            }
        }

        public void Dispose() { _request.Dispose(); }

        // Escapes as the engine does: UTF-8, spaces as '+', other reserved characters as %XX.
        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            if (s.Length == 0) return "";
            var sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*') sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(((int)b).ToString("x2"));
            }
            return sb.ToString();
        }
    }

    public class WWWForm
    {
        readonly List<string> _names = new List<string>();
        readonly List<byte[]> _values = new List<byte[]>();
        readonly List<string> _fileNames = new List<string>();
        readonly List<string> _types = new List<string>();
        readonly string _boundary = "----StandInFormBoundary" + Guid.NewGuid().ToString("N").Substring(0, 16);
        bool _multipart;

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e)
        {
            _names.Add(fieldName); _values.Add(e.GetBytes(value ?? "")); _fileNames.Add(null); _types.Add("text/plain; charset=\"" + e.WebName + "\"");
        }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            _multipart = true;
            _names.Add(fieldName); _values.Add(contents ?? new byte[0]); _fileNames.Add(fileName ?? fieldName + ".dat"); _types.Add(mimeType ?? "application/octet-stream");
        }

        public Dictionary<string, string> headers
        {
            get
            {
                return new Dictionary<string, string>
                {
                    { "Content-Type", _multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded" }
                };
            }
        }

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                if (!_multipart)
                {
                    for (int i = 0; i < _names.Count; i++)
                    {
                        if (i > 0) ms.WriteByte((byte)'&');
                        Write(ms, WWW.EscapeURL(_names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(_values[i])));
                    }
                    return ms.ToArray();
                }
                for (int i = 0; i < _names.Count; i++)
                {
                    Write(ms, "--" + _boundary + "\r\n");
                    Write(ms, "Content-Type: " + _types[i] + "\r\n");
                    Write(ms, "Content-disposition: form-data; name=\"" + _names[i] + "\"" + (_fileNames[i] != null ? "; filename=\"" + _fileNames[i] + "\"" : "") + "\r\n\r\n");
                    ms.Write(_values[i], 0, _values[i].Length);
                    Write(ms, "\r\n");
                }
                Write(ms, "--" + _boundary + "--\r\n");
                return ms.ToArray();
            }
        }

        static void Write(MemoryStream ms, string s) { var b = Encoding.UTF8.GetBytes(s); ms.Write(b, 0, b.Length); }
    }
}
