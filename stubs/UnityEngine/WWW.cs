// Stand-in for UnityEngine (engine not available here): WWW as a real HTTP GET; WWW_HOST_MAP sends named hosts to local addresses.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task task;
        byte[] data;
        string err;
        Texture2D tex;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            task = Fetch(url);
        }

        async Task Fetch(string address)
        {
            try
            {
                using (HttpResponseMessage r = await client.GetAsync(Map(address)).ConfigureAwait(false))
                {
                    data = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!r.IsSuccessStatusCode)
                    {
                        err = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                err = e is UriFormatException || e is InvalidOperationException ? "malformed URL" : e.Message;
            }
        }

        // "host=127.0.0.1:port,host2=..." : a mapped host is fetched over http from the given address.
        static Uri Map(string address)
        {
            var u = new Uri(address);
            string map = Environment.GetEnvironmentVariable("WWW_HOST_MAP");
            if (string.IsNullOrEmpty(map))
            {
                return u;
            }
            foreach (string entry in map.Split(','))
            {
                string[] kv = entry.Split('=');
                if (kv.Length == 2 && string.Equals(kv[0].Trim(), u.Host, StringComparison.OrdinalIgnoreCase))
                {
                    var to = new Uri("http://" + kv[1].Trim());
                    // Unity's WWW does no such rewrite and keeps the URL's own scheme.
                    return new UriBuilder(u) { Scheme = "http", Host = to.Host, Port = to.Port }.Uri;
                }
            }
            return u;
        }

        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? err : null; } }
        public byte[] bytes { get { return isDone && data != null ? data : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return isDone ? tex ?? (tex = Texture2D.FromBytes(bytes)) : new Texture2D(8, 8); } }
    }
}
