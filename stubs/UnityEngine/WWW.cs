// Stand-in for the Unity engine: WWW - real HTTP GET/POST (HttpClient) and file:// reads,
// running in the background; isDone/progress/error/text/bytes are read from the main thread (not Unity's code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

		readonly object m_lock = new object();
		volatile bool m_done;
		byte[] m_bytes = new byte[0];
		string m_error;
		float m_progress;
		bool m_disposed;
		AssetBundle m_bundle;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Task.Run(() => Fetch(url, postData, headers));
		}

		public string url { get; }
		public bool isDone => m_done;
		public override bool keepWaiting => !m_done;
		public float progress => m_done ? 1f : m_progress;
		public int size => bytes.Length;
		/// <summary>null when the request succeeded.</summary>
		public string error => m_done ? m_error : null;
		public byte[] bytes { get { lock (m_lock) return m_done ? m_bytes : new byte[0]; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}
		/// <summary>A placeholder bundle once the download is done.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (!m_done || m_error != null) return null;
				// Built from the file name in the URL alone and never from the downloaded bytes,
				// unlike Unity, which loads the bundle from the downloaded data.
				return m_bundle ?? (m_bundle = new AssetBundle(Path.GetFileNameWithoutExtension(new Uri(url, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(url).AbsolutePath : url)));
			}
		}
		/// <summary>
		/// Only sets a flag that ends the read loop in Fetch after its current chunk, unlike Unity,
		/// where Dispose aborts the download; whatever was read is still stored as the result and
		/// isDone turns true.
		/// </summary>
		public void Dispose() { m_disposed = true; }

		async Task Fetch(string url, byte[] postData, Dictionary<string, string> headers)
		{
			byte[] body = new byte[0];
			string err = null;
			try
			{
				if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string path = new Uri(url).LocalPath;
					if (File.Exists(path)) body = await File.ReadAllBytesAsync(path);
					else err = "Couldn't open file " + path;
				}
				else
				{
					var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
					if (postData != null) req.Content = new ByteArrayContent(postData);
					if (headers != null)
						foreach (var h in headers)
						{
							if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
							{
								req.Content.Headers.Remove(h.Key);
								req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
							else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					if (postData != null && (headers == null || !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))))
						req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					using (HttpResponseMessage resp = await s_http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead))
					{
						long? total = resp.Content.Headers.ContentLength;
						var ms = new MemoryStream();
						using (Stream s = await resp.Content.ReadAsStreamAsync())
						{
							var buf = new byte[16384];
							int n;
							while ((n = await s.ReadAsync(buf, 0, buf.Length)) > 0 && !m_disposed)
							{
								ms.Write(buf, 0, n);
								if (total > 0) m_progress = Math.Min(0.99f, (float)ms.Length / total.Value);
							}
						}
						body = ms.ToArray();
						if (!resp.IsSuccessStatusCode) err = $"{(int)resp.StatusCode} {resp.ReasonPhrase}";
					}
				}
			}
			catch (HttpRequestException e) { err = e.InnerException?.Message ?? e.Message; }
			catch (TaskCanceledException) { err = "Request timeout"; }
			catch (Exception e) { err = e.Message; }
			lock (m_lock)
			{
				m_bytes = body;
				m_error = err;
			}
			m_done = true;
		}

		public static string EscapeURL(string s) => s == null ? null : WebUtility.UrlEncode(s);
		public static string UnEscapeURL(string s) => s == null ? null : WebUtility.UrlDecode(s);
	}
}
