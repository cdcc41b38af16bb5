// Stand-in for Unity's WWW, written for this project: a real HTTP request made in the background
// with HttpClient. It honours the standard http_proxy setting, read when each request starts.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
    }

    public class WWW
    {
        static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
        readonly Task<HttpResponseMessage> request;
        bool finished;
        byte[] body;
        string failure;

        public string url { get; private set; }

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                HttpClient client = Client();
                // The form is ignored: any WWWForm gives a POST with an empty form body, whereas
                // Unity sends the fields added to the form.
                request = form == null ? client.GetAsync(url) : client.PostAsync(url, new FormUrlEncodedContent(new Dictionary<string, string>()));
            }
            catch (Exception e)
            {
                failure = e.Message;
                finished = true;
            }
        }

        static HttpClient Client()
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
            lock (clients)
            {
                HttpClient client;
                if (!clients.TryGetValue(proxy, out client))
                {
                    HttpClientHandler handler = new HttpClientHandler { UseProxy = proxy != "" };
                    if (proxy != "")
                    {
                        handler.Proxy = new WebProxy(proxy);
                    }
                    client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(20) };
                    clients[proxy] = client;
                }
                return client;
            }
        }

        public bool isDone
        {
            get
            {
                if (!finished && request != null && request.IsCompleted)
                {
                    Complete();
                }
                return finished;
            }
        }

        // Host side: a coroutine that yields a WWW resumes in the next frame, once the answer is in.
        internal bool WaitDone()
        {
            if (!finished && request != null)
            {
                try
                {
                    request.Wait(TimeSpan.FromSeconds(25));
                }
                catch (AggregateException)
                {
                }
            }
            return isDone || Fail("timed out");
        }

        bool Fail(string message)
        {
            failure = message;
            finished = true;
            return true;
        }

        void Complete()
        {
            try
            {
                HttpResponseMessage response = request.Result;
                body = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (AggregateException e)
            {
                failure = (e.InnerException ?? e).Message;
            }
            finished = true;
        }

        public float progress
        {
            // Only 0 or 1 here, where Unity reports the fraction downloaded so far.
            get { return isDone ? 1f : 0f; }
        }

        public string error
        {
            get { return isDone ? failure : null; }
        }

        public byte[] bytes
        {
            get { return isDone && body != null ? body : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] data = bytes;
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return System.Text.Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D image = new Texture2D(2, 2);
                image.LoadImage(bytes);
                return image;
            }
        }

        // The clip's length is read from the WAV data.
        public AudioClip GetAudioClip(bool threeD)
        {
            return AudioClip.FromWav(url, bytes);
        }
    }
}
