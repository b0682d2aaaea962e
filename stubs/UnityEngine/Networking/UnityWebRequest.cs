// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest, UnityWebRequestAsyncOperation and DownloadHandler: GET of local files.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    /// <summary>
    /// The body of a finished request.
    /// </summary>
    public class DownloadHandler
    {
        internal string content;

        public string text
        {
            get { return content; }
        }
    }

    /// <summary>
    /// A sent request; a coroutine that yields it resumes once it is done.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }

        internal void Finish()
        {
            Complete();
        }
    }

    /// <summary>
    /// A GET request. There is no network: a plain path or a file:// URL is read from the disk when
    /// the request is sent; a missing file, or any other URL, ends in a network error.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        private readonly string url;
        private string error;

        private UnityWebRequest(string url)
        {
            this.url = url;
        }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public bool isNetworkError
        {
            get { return error != null; }
        }

        public bool isHttpError
        {
            get { return false; }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
            try
            {
                if (url.Contains("://") && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Cannot connect to destination host");
                }
                downloadHandler.content = File.ReadAllText(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                error = e.Message;
            }
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            operation.Finish();
            return operation;
        }

        public void Dispose()
        {
        }
    }
}
