// Stand-in for UnityEngine.WWW (Unity's legacy web request): nothing goes over the network; a handler registered
// for the URL (the stand-in of the game's web servers) answers on a later frame; without one, or with the device
// offline (Application.internetReachability), the request fails as offline.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace UnityEngine
{
	public partial class WWW
	{
		private static readonly List<KeyValuePair<string, Func<string, byte[], byte[]>>> s_handlers = new List<KeyValuePair<string, Func<string, byte[], byte[]>>>();

		private readonly string m_url;
		private readonly byte[] m_postData;
		private byte[] m_bytes = new byte[0];

		public WWW(string url) : this(url, (byte[])null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data)
		{
		}

		private WWW(string url, byte[] postData)
		{
			m_url = url;
			m_postData = postData;
			responseHeaders = new Dictionary<string, string>();
			StubEngine.Post(Answer);
		}

		/// <summary>
		/// Registers the server for every URL starting with urlPrefix (the longest prefix wins): it gets the URL and
		/// the posted body (null for a GET) and returns the response text; an exception it throws becomes the error.
		/// </summary>
		public static void RegisterHandler(string urlPrefix, Func<string, byte[], string> handler)
		{
			RegisterHandler(urlPrefix, (url, postData) => Encoding.UTF8.GetBytes(handler(url, postData) ?? ""));
		}

		/// <summary>As above, for a server answering bytes (a picture, for WWW.texture).</summary>
		public static void RegisterHandler(string urlPrefix, Func<string, byte[], byte[]> handler)
		{
			s_handlers.RemoveAll(h => h.Key == urlPrefix);
			s_handlers.Add(new KeyValuePair<string, Func<string, byte[], byte[]>>(urlPrefix, handler));
		}

		public static void ClearHandlers()
		{
			s_handlers.Clear();
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		public bool isDone { get; private set; }

		public string error { get; private set; }

		public string text { get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }

		public Dictionary<string, string> responseHeaders { get; private set; }

		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
				tex.LoadImage(m_bytes);
				return tex;
			}
		}

		private void Answer()
		{
			Func<string, byte[], byte[]> handler = null;
			int matched = -1;
			foreach (KeyValuePair<string, Func<string, byte[], byte[]>> h in s_handlers)
			{
				if (m_url != null && m_url.StartsWith(h.Key, StringComparison.Ordinal) && h.Key.Length > matched)
				{
					handler = h.Value;
					matched = h.Key.Length;
				}
			}
			if (handler == null || Application.internetReachability == NetworkReachability.NotReachable)
			{
				error = "Cannot resolve destination host";
			}
			else
			{
				try
				{
					m_bytes = handler(m_url, m_postData) ?? new byte[0];
					responseHeaders["STATUS"] = "HTTP/1.1 200 OK";
				}
				catch (Exception e)
				{
					error = e.Message;
				}
			}
			Debug.Log("WWW " + (m_postData == null ? "GET " : "POST ") + m_url + ": " + (error ?? "200 OK"));
			isDone = true;
		}
	}
}
