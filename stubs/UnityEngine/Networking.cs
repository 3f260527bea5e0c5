// Stand-in for UnityEngine.Networking: UnityWebRequest over HttpClient. UNITY_URL_MAP="FROM=TO"
// rewrites a URL prefix (it points the game's servers at this machine); UNITY_OFFLINE=1 fails every request.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandlerRaw
    {
        internal readonly byte[] data;
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandlerBuffer
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;
        internal override void Complete() => request.Finish();
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly HttpRequestMessage message;
        System.Threading.Tasks.Task<HttpResponseMessage> task;
        bool finished;
        readonly Dictionary<string, string> contentHeaders = new Dictionary<string, string>();

        public UploadHandlerRaw uploadHandler { get; set; }
        public DownloadHandlerBuffer downloadHandler { get; set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            var map = Environment.GetEnvironmentVariable("UNITY_URL_MAP")?.Split('=', 2);
            if (map?.Length == 2 && url.StartsWith(map[0])) url = map[1] + url.Substring(map[0].Length);
            message = new HttpRequestMessage(new HttpMethod(method), url);
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };

        /// <summary>A content header (Content-Type) goes on the body when it is sent, as .NET wants it.</summary>
        public void SetRequestHeader(string name, string value)
        {
            if (!message.Headers.TryAddWithoutValidation(name, value)) contentHeaders[name] = value;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                foreach (var header in contentHeaders) message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (Application.internetReachability != NetworkReachability.NotReachable) task = client.SendAsync(message);
            return new UnityWebRequestAsyncOperation { request = this };
        }

        internal void Finish()
        {
            if (finished) return;
            finished = true;
            try
            {
                if (task == null) throw new HttpRequestException("Cannot resolve destination host");
                var response = task.Result;
                responseCode = (long)response.StatusCode;
                isHttpError = responseCode >= 400;
                if (isHttpError) error = "HTTP/1.1 " + responseCode;
                if (downloadHandler != null) downloadHandler.data = response.Content.ReadAsByteArrayAsync().Result;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = (e is AggregateException a ? a.InnerException : e).Message;
            }
        }

        public void Dispose() => message.Dispose();
    }
}
