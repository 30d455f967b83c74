// Stands in for Unity's web requests (UnityEngine.Networking, WWW, WWWForm): real HTTP through .NET's HttpClient
// on a worker thread; file:// urls and plain paths are read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
        public bool isDone { get; internal set; }
        public void Dispose() { }
        internal virtual void Received(byte[] bytes) { data = bytes; isDone = true; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override void Received(byte[] bytes)
        {
            var tex = new Texture2D(2, 2);
            if (tex.LoadImage(bytes)) texture = tex;
            base.Received(bytes);
        }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal Task task;
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => task.IsCompleted;
        public TaskAwaiter GetAwaiter() { return task.GetAwaiter(); }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture() };
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient s_Client = new HttpClient();
        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();

        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public Result result { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, kHttpVerbPOST)
            {
                downloadHandler = new DownloadHandlerBuffer(),
                uploadHandler = new UploadHandlerRaw(formData.data) { contentType = "application/x-www-form-urlencoded" }
            };
        }

        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            return new UnityWebRequestAsyncOperation { webRequest = this, task = Task.Run(Send) };
        }

        private async Task Send()
        {
            try
            {
                byte[] body;
                Uri uri;
                if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile)
                {
                    string path = uri != null ? uri.LocalPath : url;
                    if (!File.Exists(path)) { Finish(Result.ConnectionError, 0, "Cannot connect to destination host", null); return; }
                    body = File.ReadAllBytes(path);
                    Finish(Result.Success, 0, null, body);
                    return;
                }
                using (var msg = new HttpRequestMessage(new HttpMethod(method), uri))
                {
                    if (uploadHandler != null && uploadHandler.data != null)
                    {
                        msg.Content = new ByteArrayContent(uploadHandler.data);
                        if (uploadHandler.contentType != null)
                            msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                    }
                    foreach (var h in m_Headers)
                        if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (var cts = new System.Threading.CancellationTokenSource(timeout > 0 ? timeout * 1000 : System.Threading.Timeout.Infinite))
                    using (var resp = await s_Client.SendAsync(msg, cts.Token).ConfigureAwait(false))
                    {
                        body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        int code = (int)resp.StatusCode;
                        if (code >= 400)
                            Finish(Result.ProtocolError, code, "HTTP/1.1 " + code + " " + resp.ReasonPhrase, body);
                        else
                            Finish(Result.Success, code, null, body);
                    }
                }
            }
            catch (Exception e)
            {
                Finish(Result.ConnectionError, 0, e.Message, null);
            }
        }

        private void Finish(Result r, long code, string err, byte[] body)
        {
            responseCode = code;
            error = err;
            if (body != null && downloadHandler != null) downloadHandler.Received(body);
            result = r;
            isDone = true;
        }

        /// <summary>
        /// Does nothing: the request keeps running to its end, whereas Unity's Abort stops it and
        /// finishes it with an error.
        /// </summary>
        public void Abort() { }
        /// <summary>
        /// Frees nothing, so the handlers' data stays readable after Dispose; Unity disposes the
        /// handlers along with the request by default.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly StringBuilder m_Data = new StringBuilder();

        public void AddField(string fieldName, string value)
        {
            if (m_Data.Length > 0) m_Data.Append('&');
            m_Data.Append(Uri.EscapeDataString(fieldName)).Append('=').Append(Uri.EscapeDataString(value ?? ""));
        }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

        public byte[] data => Encoding.UTF8.GetBytes(m_Data.ToString());
    }

    public class WWW : IDisposable
    {
        private readonly Networking.UnityWebRequest m_Request;

        public WWW(string url)
        {
            m_Request = Networking.UnityWebRequest.Get(url);
            m_Request.SendWebRequest();
        }

        public string url => m_Request.url;
        public bool isDone => m_Request.isDone;
        public string error => m_Request.isDone ? m_Request.error : null;
        public byte[] bytes => m_Request.downloadHandler.data;
        public string text => m_Request.downloadHandler.text;
        public void Dispose() { }
    }
}
