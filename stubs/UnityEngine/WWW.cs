// Stand-in for the Unity engine's WWW and WWWForm: real HTTP through HttpClient, whose default
// proxy handling honours the standard http_proxy setting.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private static readonly HttpClient s_Client = new HttpClient();
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private readonly Task m_Task;
        private byte[] m_Bytes;
        private string m_Error;

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, byte[] postData) : this(url, postData, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        // No data is a GET; data is a POST, form-encoded unless a header says otherwise.
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        if (request.Content != null)
                            request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                    }
                    else
                    {
                        request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
            }
            m_Task = Send(request);
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token))
                {
                    m_Bytes = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                    if ((int)response.StatusCode >= 400)
                        m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception)
            {
                m_Error = "Cannot connect to destination host";
            }
        }

        public bool isDone
        {
            get { return m_Task.IsCompleted; }
        }

        public string error
        {
            get { return isDone ? m_Error : null; }
        }

        public string text
        {
            get { return isDone && m_Bytes != null ? Encoding.UTF8.GetString(m_Bytes) : string.Empty; }
        }

        public Texture2D texture
        {
            get
            {
                Texture2D texture = new Texture2D(8, 8);
                if (isDone && m_Bytes != null)
                    texture.LoadImage(m_Bytes);
                return texture;
            }
        }

        /// <summary>Ends the request if it is still running.</summary>
        public void Dispose()
        {
            m_Cancel.Cancel();
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public static string UnEscapeURL(string s)
        {
            return WebUtility.UrlDecode(s);
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddField(string fieldName, int i)
        {
            AddField(fieldName, i.ToString());
        }

        public byte[] data
        {
            get
            {
                StringBuilder body = new StringBuilder();
                foreach (KeyValuePair<string, string> pair in m_Fields)
                {
                    if (body.Length > 0)
                        body.Append('&');
                    body.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
                }
                return Encoding.UTF8.GetBytes(body.ToString());
            }
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = "application/x-www-form-urlencoded";
                return result;
            }
        }
    }
}
