// Stand-in for UnityEngine.WWW and WWWForm over HttpClient. The environment variable WWW_HOST_MAP
// ("host=http://127.0.0.1:8085,host2=...") sends requests for a host to another base URL.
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
        internal readonly List<(string name, string value)> fields = new List<(string, string)>();
        internal readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();

        public void AddField(string fieldName, string value)
        {
            fields.Add((fieldName, value ?? ""));
        }

        public void AddField(string fieldName, int i)
        {
            fields.Add((fieldName, i.ToString()));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        // url-encoded without files, multipart with them, as Unity does.
        internal HttpContent ToContent()
        {
            if (files.Count == 0)
            {
                return new FormUrlEncodedContent(fields.ConvertAll(f => new KeyValuePair<string, string>(f.name, f.value)));
            }
            MultipartFormDataContent mp = new MultipartFormDataContent();
            foreach ((string name, string value) in fields)
            {
                mp.Add(new StringContent(value, Encoding.UTF8), name);
            }
            foreach ((string name, byte[] data, string file, string mime) in files)
            {
                ByteArrayContent c = new ByteArrayContent(data ?? new byte[0]);
                c.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mime);
                mp.Add(c, name, file);
            }
            return mp;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        static Dictionary<string, string> hostMap;

        readonly object gate = new object();
        bool done;
        string err;
        byte[] data = new byte[0];

        public readonly string url;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                HttpRequestMessage req = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, Map(url));
                if (form != null)
                {
                    req.Content = form.ToContent();
                }
                Task.Run(() => Send(req));
            }
            catch (UriFormatException e)
            {
                err = e.Message;
                done = true;
            }
        }

        static Uri Map(string url)
        {
            if (hostMap == null)
            {
                Dictionary<string, string> m = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string pair in (Environment.GetEnvironmentVariable("WWW_HOST_MAP") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                    {
                        m[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim().TrimEnd('/');
                    }
                }
                hostMap = m;
            }
            Uri uri = new Uri(url);
            return hostMap.TryGetValue(uri.Host, out string baseUrl) ? new Uri(baseUrl + uri.PathAndQuery) : uri;
        }

        async Task Send(HttpRequestMessage req)
        {
            string e = null;
            byte[] body = new byte[0];
            try
            {
                using (HttpResponseMessage resp = await client.SendAsync(req))
                {
                    body = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode)
                    {
                        e = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception ex)
            {
                e = ex is TaskCanceledException ? "Request timeout" : ex.InnerException?.Message ?? ex.Message;
            }
            lock (gate)
            {
                data = body;
                err = e;
                done = true;
            }
        }

        public bool isDone
        {
            get { lock (gate) { return done; } }
        }

        public string error
        {
            get { lock (gate) { return err; } }
        }

        public byte[] bytes
        {
            get { lock (gate) { return data; } }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        /// <summary>
        /// The body is empty here, so the request keeps running and its result still arrives, where
        /// Unity's Dispose aborts a download in progress.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
