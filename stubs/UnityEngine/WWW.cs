// Stands in for UnityEngine.WWW. file:// URLs and plain paths are read from disk at once; http(s)
// requests run on a background task (a POST when there is post data). The setting UNITY_WWW_SERVER
// (e.g. http://127.0.0.1:5080) sends every http(s) request to that base, keeping path and query.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		volatile bool done;
		string failure;
		byte[] data;

		public string url { get; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
			{
				EngineHost.RequestStarted();
				Task.Run(() => Send(postData, headers));
			}
			else ReadFile();
		}

		public bool isDone { get { return done; } }
		// null on success; "<code> <reason>" for an HTTP status of 400 or more.
		public string error { get { return done ? failure : null; } }
		// The body, also for an error status; null when nothing arrived.
		public byte[] bytes { get { return done ? data : null; } }
		public int bytesDownloaded { get { return bytes == null ? 0 : bytes.Length; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				if (b == null) return "";
				int bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, bom, b.Length - bom);
			}
		}

		// A new texture decoded from the body (PNG or JPEG); null when it is no image.
		public Texture2D texture
		{
			get
			{
				Texture2D tex = new Texture2D(2, 2);
				return bytes != null && tex.LoadImage(bytes) ? tex : null;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex) { if (bytes != null) tex.LoadImage(bytes); }

		public void Dispose() { }

		void ReadFile()
		{
			string path = url;
			if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				path = path.Substring("file://".Length);
				while (path.StartsWith("//")) path = path.Substring(1);
			}
			if (!File.Exists(path) && path.Contains('%')) path = Uri.UnescapeDataString(path);
			try { data = File.ReadAllBytes(path); }
			catch (Exception) { failure = "Couldn't open file " + path; }
			done = true;
		}

		async Task Send(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, Route(url));
				if (postData != null)
				{
					// The scripts post with their Content-Type as the only header.
					request.Content = new ByteArrayContent(postData);
					foreach (KeyValuePair<string, string> h in headers) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					int code = (int)response.StatusCode;
					if (code >= 400) failure = code + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = string.IsNullOrEmpty(e.Message) ? "Cannot connect to destination host" : e.Message;
			}
			finally
			{
				done = true;
				EngineHost.RequestFinished();
			}
		}

		static string Route(string url)
		{
			string server = Environment.GetEnvironmentVariable("UNITY_WWW_SERVER");
			if (string.IsNullOrEmpty(server)) return url;
			return server.TrimEnd('/') + new Uri(url).PathAndQuery;
		}
	}
}
