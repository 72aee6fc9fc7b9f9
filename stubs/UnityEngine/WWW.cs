// Stands in for the Unity engine: WWW, real HTTP through System.Net.Http. GET, or POST when bytes
// are given. The environment variable GAME_HOSTS ("name=host:port" pairs, comma-separated) maps a
// URL's host name to another address. The engine loop waits for requests still running at the
// start of each frame, so a request finishes within a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
		static readonly List<Task> s_pending = new List<Task>();
		readonly Task m_task;
		volatile bool m_done;
		string m_error;
		byte[] m_bytes = new byte[0];

		public string url { get; private set; }
		public bool isDone { get { return m_done; } }
		public float progress { get { return m_done ? 1f : 0f; } }
		public string error { get { return m_done ? m_error : null; } }
		public byte[] bytes { get { return m_done ? m_bytes : new byte[0]; } }
		public string text { get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; } }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, byte[] postData)
		{
			this.url = url;
			HttpRequestMessage req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, MapHost(url));
			if (postData != null)
			{
				req.Content = new ByteArrayContent(postData);
				req.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			}
			m_task = Run(req);
			lock (s_pending) s_pending.Add(m_task);
		}

		async Task Run(HttpRequestMessage req)
		{
			try
			{
				using (HttpResponseMessage resp = await s_client.SendAsync(req).ConfigureAwait(false))
				{
					m_bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!resp.IsSuccessStatusCode) m_error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
			}
			catch (Exception e) { m_error = e.InnerException?.Message ?? e.Message; }
			finally { m_done = true; }
		}

		/// <summary>Rewrites the host of a URL as GAME_HOSTS maps it.</summary>
		internal static string MapHost(string url)
		{
			string map = Environment.GetEnvironmentVariable("GAME_HOSTS");
			Uri u;
			if (string.IsNullOrEmpty(map) || !Uri.TryCreate(url, UriKind.Absolute, out u)) return url;
			foreach (string pair in map.Split(','))
			{
				string[] kv = pair.Split('=');
				if (kv.Length != 2 || !string.Equals(kv[0].Trim(), u.Host, StringComparison.OrdinalIgnoreCase)) continue;
				UriBuilder b = new UriBuilder(u);
				string target = kv[1].Trim();
				int colon = target.LastIndexOf(':');
				if (colon > 0) { b.Host = target.Substring(0, colon); b.Port = int.Parse(target.Substring(colon + 1)); }
				else b.Host = target;
				return b.Uri.ToString();
			}
			return url;
		}

		internal static void WaitForPending()
		{
			Task[] tasks;
			lock (s_pending) { tasks = s_pending.ToArray(); s_pending.Clear(); }
			if (tasks.Length == 0) return;
			try { Task.WaitAll(tasks, TimeSpan.FromSeconds(30)); } catch (AggregateException) { }
		}
		internal static void ResetState() { lock (s_pending) s_pending.Clear(); }

		public void Dispose() { }
	}
}
