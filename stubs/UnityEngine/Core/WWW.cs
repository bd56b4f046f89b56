// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient, file:// from disk; isDone once the answer is in.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task m_task;
        byte[] m_bytes = new byte[0];
        string m_error;

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            m_task = url.StartsWith("file://") ? Task.Run(() => Read(url.Substring(7))) : Fetch(form == null ? new HttpRequestMessage(HttpMethod.Get, url)
                : new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(form.m_fields) });
        }

        async Task Fetch(HttpRequestMessage request)
        {
            try
            {
                using HttpResponseMessage r = await s_client.SendAsync(request).ConfigureAwait(false);
                m_bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!r.IsSuccessStatusCode) m_error = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
            catch (Exception e) { m_error = e.GetBaseException().Message; }
        }

        // a file:// url reads the local file (the game's image cache)
        void Read(string path)
        {
            try { m_bytes = System.IO.File.ReadAllBytes(path); }
            catch (Exception e) { m_error = e.Message; }
        }

        // a coroutine waiting on the request holds the simulated clock until the answer is in, so runs repeat exactly
        internal void Wait() { try { m_task.Wait(TimeSpan.FromSeconds(30)); } catch (AggregateException) { } }

        public string url { get; }
        public bool isDone => m_task.IsCompleted;
        public string error => isDone ? m_error : null;
        public byte[] bytes => isDone ? m_bytes : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        // a texture of the image's size (read from a PNG header), else Unity's 8x8 stand-in
        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                bool png = b.Length > 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                return png ? new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) : new Texture2D(8, 8);
            }
        }

        // a clip as long as a WAV's samples (its data chunk's size over the byte rate), else a blank one
        public AudioClip GetAudioClip()
        {
            byte[] b = bytes;
            int at = b.Length > 12 ? Encoding.ASCII.GetString(b).IndexOf("data", 12, StringComparison.Ordinal) : -1;
            return new AudioClip { length = at < 0 ? 0f : (float)BitConverter.ToInt32(b, at + 4) / BitConverter.ToInt32(b, 28) };
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public void Dispose() { }
    }
}
