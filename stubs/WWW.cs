// Stand-in for the Unity engine: UnityEngine.WWW. Files (paths and file:// URLs) are read from disk
// and http(s) to this machine goes through HttpClient; any other host is sent where the environment
// variable GAME_REMOTE_ROOT points (a folder <root>/<host>/<path>, or an http://127.0.0.1:PORT server
// with the host as the first path segment) and fails at once with "offline" when it is unset.
// Frames are simulated and take no real time, so each frame first waits for the downloads started
// before it: a download is done by the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<WWW> s_Pending = new List<WWW>();

        byte[] m_Bytes = new byte[0];
        string m_Error;
        volatile bool m_Done;
        Task m_Task;

        public WWW(string url)
        {
            Uri uri;
            bool absolute = Uri.TryCreate(url, UriKind.Absolute, out uri);
            if (absolute && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
            {
                if (uri.IsLoopback)
                {
                    Start(() => Fetch(url));
                    return;
                }
                string root = Environment.GetEnvironmentVariable("GAME_REMOTE_ROOT");
                if (string.IsNullOrEmpty(root))
                {
                    m_Error = "offline";
                    m_Done = true;
                }
                else if (root.StartsWith("http://") || root.StartsWith("https://"))
                {
                    string target = root.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
                    Start(() => Fetch(target));
                }
                else
                {
                    string file = Path.Combine(root, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
                    Start(() => Read(file));
                }
            }
            else
            {
                string file = absolute && uri.IsFile ? uri.LocalPath : url;
                Start(() => Read(file));
            }
        }

        void Start(Func<Task> work)
        {
            m_Task = Task.Run(async () =>
            {
                try
                {
                    await work();
                }
                catch (Exception e)
                {
                    m_Error = e.Message;
                }
            });
            lock (s_Pending) s_Pending.Add(this);
        }

        internal static void WaitPending()
        {
            WWW[] pending;
            lock (s_Pending)
            {
                pending = s_Pending.ToArray();
                s_Pending.Clear();
            }
            foreach (WWW www in pending)
            {
                www.m_Task.Wait();
                www.m_Done = true;
            }
        }

        Task Read(string file)
        {
            if (!File.Exists(file))
                m_Error = "Couldn't open file " + file;
            else
                m_Bytes = File.ReadAllBytes(file);
            return Task.CompletedTask;
        }

        async Task Fetch(string target)
        {
            using (HttpResponseMessage response = await s_Http.GetAsync(target))
            {
                m_Bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
        }

        public void Dispose()
        {
            m_Bytes = new byte[0];
        }

        public override bool keepWaiting { get { return !m_Done; } }
        public string error { get { return m_Done ? m_Error : null; } }

        public string text
        {
            get
            {
                if (!m_Done) return string.Empty;
                byte[] b = m_Bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
    }
}
