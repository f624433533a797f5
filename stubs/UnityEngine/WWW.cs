// Stand-in for UnityEngine.WWW and WWWForm. A file:// URL or a plain path is read from disk at once; http(s):// goes
// through HttpClient (GET, or a multipart POST with a form) while the player loop runs. The setting UNITY_HOST_MAP,
// e.g. "time.example.com=127.0.0.1:5000;other=127.0.0.1:5001", sends a host name to an address on this machine; any
// other host than this machine's loopback is not called: the request ends with an error, as when offline.
// A coroutine yields a WWW until it is done; while one is pending, the player loop keeps each frame to its real
// duration (Engine.Step), so a timeout counted in frames is one of the clock, as in the Unity player.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly Task<byte[]> request;
        byte[] data = new byte[0];
        string failure;
        AssetBundle bundle;
        /// <summary>The requests not yet answered, of this player (Engine.Reset forgets the ones before).</summary>
        internal static readonly HashSet<Task<byte[]>> pending = new HashSet<Task<byte[]>>();

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Uri uri = url.Contains("://") ? new Uri(url) : null;
            if (uri == null || uri.IsFile)
            {
                string file = uri != null ? uri.LocalPath : url;
                if (File.Exists(file)) data = File.ReadAllBytes(file);
                else failure = "Couldn't open file " + file;
                return;
            }
            uri = MapHost(uri);
            if (!uri.IsLoopback) { failure = "Cannot resolve destination host"; return; }
            request = Send(uri, form);
            pending.Add(request);
        }

        static Uri MapHost(Uri uri)
        {
            foreach (string entry in Settings.Get("UNITY_HOST_MAP", "").Split(';'))
            {
                string[] pair = entry.Split('=');
                if (pair.Length != 2 || !pair[0].Trim().Equals(uri.Host, StringComparison.OrdinalIgnoreCase)) continue;
                string[] address = pair[1].Trim().Split(':');
                var mapped = new UriBuilder(uri) { Host = address[0] };
                if (address.Length > 1) mapped.Port = int.Parse(address[1]);
                return mapped.Uri;
            }
            return uri;
        }

        static async Task<byte[]> Send(Uri uri, WWWForm form)
        {
            HttpResponseMessage response = form == null ? await http.GetAsync(uri) : await http.PostAsync(uri, form.Content());
            byte[] body = await response.Content.ReadAsByteArrayAsync();
            if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
            return body;
        }

        public string url { get; }
        public bool isDone { get { return request == null || request.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (request == null || !request.IsCompleted) return failure;
                return request.IsFaulted ? request.Exception.GetBaseException().Message : null;
            }
        }

        public byte[] bytes
        {
            get { return request != null && request.Status == TaskStatus.RanToCompletion ? request.Result : data; }
        }

        public string text { get { return Decode(bytes); } }

        public AssetBundle assetBundle { get { return bundle ?? (bundle = AssetBundle.LoadFromMemory(bytes)); } }

        public void Dispose() { }

        /// <summary>UTF-8 text, without a byte order mark.</summary>
        internal static string Decode(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, ByteArrayContent>> parts = new List<KeyValuePair<string, ByteArrayContent>>();
        readonly List<string> fileNames = new List<string>();

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            var part = new ByteArrayContent(contents);
            part.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(mimeType);
            parts.Add(new KeyValuePair<string, ByteArrayContent>(fieldName, part));
            fileNames.Add(fileName);
        }

        internal HttpContent Content()
        {
            var content = new MultipartFormDataContent();
            for (int i = 0; i < parts.Count; i++) content.Add(parts[i].Value, parts[i].Key, fileNames[i]);
            return content;
        }
    }
}
