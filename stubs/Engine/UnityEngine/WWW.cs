// Stands in for Unity's engine: WWW and WWWForm over real HTTP (HttpClient); file:// URLs read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value)
		{
			if (body.Length > 0) body.Append('&');
			body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value));
		}

		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }
	}

	public class WWW
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) { Timeout = TimeSpan.FromSeconds(30) };
		internal static readonly List<WWW> pending = new List<WWW>();

		readonly string _url;
		readonly Task task;
		volatile bool done;
		byte[] _bytes = new byte[0];
		string _error;
		Dictionary<string, string> _headers = new Dictionary<string, string>();
		Texture2D _texture;
		AssetBundle _bundle;

		public WWW(string url) : this(url, null, null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			_url = url;
			task = Task.Run(() => Fetch(postData, headers));
			lock (pending) pending.Add(this);
		}

		async Task Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				if (_url.StartsWith("file://"))
				{
					string path = _url.Substring("file://".Length);
					if (File.Exists(path)) _bytes = File.ReadAllBytes(path);
					else _error = "Couldn't open file " + path;
					return;
				}
				HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, _url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
					request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
				}
				if (headers != null)
					foreach (KeyValuePair<string, string> h in headers)
					{
						if (request.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							request.Content.Headers.Remove(h.Key);
							request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
						else request.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
				using (HttpResponseMessage response = await client.SendAsync(request))
				{
					Dictionary<string, string> heads = new Dictionary<string, string>();
					heads["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					// Keys upper-cased as Unity gives them; a repeated header keeps its last value.
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Headers)
						foreach (string v in h.Value) heads[h.Key.ToUpperInvariant()] = v;
					foreach (KeyValuePair<string, IEnumerable<string>> h in response.Content.Headers)
						foreach (string v in h.Value) heads[h.Key.ToUpperInvariant()] = v;
					_headers = heads;
					_bytes = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) _error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				_error = e is TaskCanceledException ? "Request timed out" : e.Message;
			}
			finally
			{
				done = true;
			}
		}

		// The Driver waits for requests in flight before each frame, so runs do not depend on the machine's speed.
		internal static void WaitPending()
		{
			Task[] tasks;
			lock (pending)
			{
				tasks = pending.ConvertAll(w => w.task).ToArray();
				pending.Clear();
			}
			if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(35));
		}

		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		public string url { get { return _url; } }

		public bool isDone { get { return done; } }

		/// <summary>
		/// Jumps from 0 to 1 when the request finishes, while Unity reports values in between while
		/// the download runs.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }

		public string error { get { return done ? _error : null; } }

		public byte[] bytes { get { return done ? _bytes : new byte[0]; } }

		public string text { get { return done ? Encoding.UTF8.GetString(_bytes) : ""; } }

		public Dictionary<string, string> responseHeaders { get { return done ? _headers : new Dictionary<string, string>(); } }

		public Texture2D texture
		{
			get
			{
				if (_texture == null) _texture = new Texture2D();
				return _texture;
			}
		}

		public AssetBundle assetBundle
		{
			get
			{
				// Any finished request without an error gives an empty bundle, whatever bytes came
				// back, while Unity gives null when the data is not a bundle.
				if (!done || _error != null) return null;
				if (_bundle == null) _bundle = new AssetBundle();
				return _bundle;
			}
		}
	}
}
