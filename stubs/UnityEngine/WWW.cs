// Stand-in for Unity's WWW: real HTTP through HttpClient. Every request goes to GAME_SERVER,
// keeping the URL's path and query, since the scripts name fixed hosts.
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
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) => fields.Add(new KeyValuePair<string, string>(name, value));
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        public string url { get; }
        public bool isDone => done;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Task.Run(async () =>
            {
                try
                {
                    string target = Redirect(url);
                    var reply = form == null ? await http.GetAsync(target)
                        : await http.PostAsync(target, new FormUrlEncodedContent(form.fields));
                    bytes = await reply.Content.ReadAsByteArrayAsync();
                    if (!reply.IsSuccessStatusCode) error = (int)reply.StatusCode + " " + reply.ReasonPhrase;
                }
                catch (Exception e) { error = e.Message; }
                done = true;
            });
        }

        /// <summary>GAME_SERVER with this URL's path and query.</summary>
        public static string Redirect(string url)
        {
            var u = new Uri(url);
            string server = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "http://127.0.0.1:4567";
            return server.TrimEnd('/') + u.PathAndQuery;
        }

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(8, 8);
                tex.LoadImage(bytes);
                return tex;
            }
        }

        /// <summary>Lets go of the downloaded bytes.</summary>
        public void Dispose() => bytes = new byte[0];

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }
}
