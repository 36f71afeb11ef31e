// Part of the stand-in for Unity's engine (headless, no renderer).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1,
		Normal = 2,
		High = 4
	}

	public sealed class Caching
	{
		/// <summary>Nothing is ever cached here.</summary>
		public static bool IsVersionCached(string url, int version) { return false; }
	}

	/// <summary>
	/// A real asynchronous HTTP GET. The reply arrives on a worker thread and becomes visible
	/// (isDone) at the start of the next frame, so a frame sees one consistent state.
	/// </summary>
	public sealed class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		static readonly List<WWW> running = new List<WWW>();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		volatile bool arrived;
		byte[] replyBytes;
		string replyError;
		Dictionary<string, string> replyHeaders = new Dictionary<string, string>();

		public WWW(string url)
		{
			this.url = url;
			lock (running)
				running.Add(this);
			Task.Run(() => Fetch(url));
		}

		WWW(string url, string error)
		{
			this.url = url;
			this.error = error;
			isDone = true;
		}

		public string url { get; private set; }
		public bool isDone { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();
		public float progress { get { return isDone ? 1f : 0f; } }
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }
		public AssetBundle assetBundle { get { return null; } }

		async Task Fetch(string address)
		{
			try
			{
				using (HttpResponseMessage res = await client.GetAsync(address, cancel.Token))
				{
					replyBytes = await res.Content.ReadAsByteArrayAsync();
					replyHeaders["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
					foreach (var h in res.Headers)
						replyHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in res.Content.Headers)
						replyHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					if (!res.IsSuccessStatusCode)
						replyError = (int)res.StatusCode + " " + res.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				replyError = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message;
			}
			arrived = true;
		}

		/// <summary>Once at the start of a frame: publishes the replies that have arrived.</summary>
		internal static void Latch()
		{
			lock (running)
				for (int i = running.Count - 1; i >= 0; i--)
				{
					WWW w = running[i];
					if (!w.arrived)
						continue;
					w.bytes = w.replyBytes;
					w.error = w.replyError;
					w.responseHeaders = w.replyHeaders;
					w.isDone = true;
					running.RemoveAt(i);
				}
		}

		/// <summary>Blocks until every request has its reply (or the timeout passes); true when none is left.</summary>
		internal static bool WaitAll(int millisecondsTimeout)
		{
			DateTime end = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
			while (true)
			{
				bool all;
				lock (running)
					all = running.TrueForAll(w => w.arrived);
				if (all)
					return true;
				if (DateTime.UtcNow >= end)
					return false;
				Thread.Sleep(1);
			}
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				LoadImageIntoTexture(t);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D texture)
		{
			if (!texture.LoadImage(bytes))
			{
				texture.width = 8;
				texture.height = 8;
			}
		}

		public void Dispose()
		{
			cancel.Cancel();
			lock (running)
				running.Remove(this);
		}

		/// <summary>Form-style escaping: space as '+', other reserved bytes as %XX of UTF-8.</summary>
		public static string EscapeURL(string s)
		{
			return s == null ? null : System.Web.HttpUtility.UrlEncode(s);
		}

		/// <summary>Asset bundles are not supported by the stand-in: the request fails at once.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url, "Asset bundles are not supported");
		}
	}
}
