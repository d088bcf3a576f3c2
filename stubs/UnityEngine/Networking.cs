// Stand-in for UnityEngine.Networking's UnityWebRequest (the Unity engine is not here), with
// UnityEngine's YieldInstruction and AsyncOperation: SendWebRequest hands the request to
// System.Net.Http.HttpClient, waits for the answer and returns an operation that is already done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        internal AsyncOperation()
        {
        }

        internal bool isDone { get; set; }
    }
}

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
        internal string contentType = "application/octet-stream";

        internal UploadHandler()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        internal byte[] data = new byte[0];

        internal DownloadHandler()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public DownloadHandlerBuffer()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest webRequest;
    }

    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// The HttpClient is given a 30 second time-out; Unity's UnityWebRequest has no time-out by
        /// default (timeout 0).
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        internal readonly string url, method;
        internal long responseCode;
        internal bool isHttpError;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        /// <summary>True when no answer came (no connection, bad address, time-out); HTTP error codes set only error.</summary>
        public bool isNetworkError { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>Sends the request and waits for the answer; the returned operation is done.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null && uploadHandler.data != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                    {
                        request.Content.Headers.Remove(header.Key);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                using HttpResponseMessage response = client.Send(request);
                responseCode = (long)response.StatusCode;
                if (downloadHandler != null)
                {
                    downloadHandler.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                }
                if (!response.IsSuccessStatusCode)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is InvalidOperationException || e is UriFormatException || e is NotSupportedException)
            {
                isNetworkError = true;
                error = e is OperationCanceledException ? "Request timeout" : e.Message;
            }
            // The request has already finished when this returns, so the operation is done at
            // once; Unity's SendWebRequest returns at once and completes the operation later, over
            // the following frames.
            return new UnityWebRequestAsyncOperation { webRequest = this, isDone = true };
        }

        /// <summary>
        /// Does nothing in this stub; Unity's Dispose frees the request and, by default, its upload
        /// and download handlers.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
