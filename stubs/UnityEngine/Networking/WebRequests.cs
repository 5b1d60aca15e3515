// Stand-in for UnityEngine.WWW and UnityEngine.Networking (UnityWebRequest, DownloadHandler): real HTTP GETs over System.Net.Http.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One GET, started at once on a worker thread. Whoever waits on it first (a coroutine, on a
    // later frame) blocks until it has finished, so a run sees the answer on the same frame each time.
    internal sealed class HttpFetch
    {
        private static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        private readonly Task m_Task;

        public byte[] Bytes = new byte[0];
        public string Error;
        public bool NetworkError;

        public HttpFetch(string url)
        {
            m_Task = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await s_Client.GetAsync(url))
                    {
                        Bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    NetworkError = true;
                    Error = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
                }
            });
        }

        public string Text => System.Text.Encoding.UTF8.GetString(Bytes);

        // Waits for the answer (the request cannot fail here: errors are kept in the fields).
        public HttpFetch Finish()
        {
            m_Task.Wait();
            return this;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly HttpFetch m_Fetch;

        public WWW(string url) => m_Fetch = new HttpFetch(url);

        public override bool keepWaiting
        {
            get
            {
                m_Fetch.Finish();
                return false;
            }
        }

        public string error => m_Fetch.Finish().Error;

        // This stand-in holds nothing native, so there is nothing to release.
        public void Dispose()
        {
        }

        public string text => m_Fetch.Finish().Text;

        // No image decoding here: a blank texture of the PNG's size, else of the engine's 8x8
        // placeholder (which is also what it gives for data that is not an image).
        public Texture2D texture
        {
            get
            {
                byte[] b = m_Fetch.Finish().Bytes;
                bool png = m_Fetch.Error == null && b.Length >= 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                int w = png ? (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19] : 8;
                int h = png ? (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23] : 8;
                return new Texture2D(w, h, TextureFormat.RGBA32, false);
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal HttpFetch m_Fetch;

        public string text => m_Fetch != null ? m_Fetch.Finish().Text : null;
    }

    // Done once the request has finished (the first look at it waits for that, as HttpFetch says).
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal HttpFetch m_Fetch;

        public override bool isDone
        {
            get
            {
                m_Fetch.Finish();
                progress = 1f;
                return true;
            }
        }
    }

    public class UnityWebRequest : IDisposable
    {
        private string m_Url;
        private HttpFetch m_Fetch;

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { m_Url = uri };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Fetch = new HttpFetch(m_Url);
            downloadHandler.m_Fetch = m_Fetch;
            return new UnityWebRequestAsyncOperation { m_Fetch = m_Fetch };
        }

        public bool isNetworkError => m_Fetch != null && m_Fetch.Finish().NetworkError;

        public string error => m_Fetch != null ? m_Fetch.Finish().Error : null;

        public void Dispose()
        {
        }
    }
}
