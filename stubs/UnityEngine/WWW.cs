// Stand-in for the Unity 3.x engine: WWW and WWWForm doing real HTTP through HttpClient (GET with the
// query string; POST of the form, multipart when it holds binary data). Every request goes to the
// origin in the setting GAME_SERVER_URL (default http://127.0.0.1:8080), keeping the URL's path and
// query, so no run calls the hosts or the fixed address that the code names.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<Tuple<string, byte[], string, string>> files = new List<Tuple<string, byte[], string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			files.Add(Tuple.Create(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
		}

		internal HttpContent Content()
		{
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			MultipartFormDataContent m = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> f in fields) m.Add(new StringContent(f.Value, Encoding.UTF8), f.Key);
			foreach (Tuple<string, byte[], string, string> f in files)
			{
				ByteArrayContent b = new ByteArrayContent(f.Item2);
				b.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.Item4);
				m.Add(b, f.Item1, f.Item3);
			}
			return m;
		}
	}

	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		private readonly Task task;
		private byte[] body = new byte[0];
		private string failure;
		// requests sent and not answered yet
		internal static int pending;

		public string url { get; private set; }

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			string target = Redirect(url);
			task = form == null ? Run(() => client.GetAsync(target)) : Run(() => client.PostAsync(target, form.Content()));
		}

		// the same path and query, at the origin GAME_SERVER_URL names
		internal static string Redirect(string url)
		{
			string origin = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(origin)) origin = "http://127.0.0.1:8080";
			Uri u = new Uri(url);
			return origin.TrimEnd('/') + u.PathAndQuery;
		}

		private async Task Run(Func<Task<HttpResponseMessage>> send)
		{
			System.Threading.Interlocked.Increment(ref pending);
			try
			{
				using (HttpResponseMessage r = await send().ConfigureAwait(false))
				{
					body = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!r.IsSuccessStatusCode) failure = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
			finally
			{
				System.Threading.Interlocked.Decrement(ref pending);
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		public string error { get { return isDone ? failure : null; } }
		public byte[] bytes { get { return isDone ? body : new byte[0]; } }
		public void Dispose() { }

		// Unity's escaping: UTF-8, a space as '+', every other character outside [A-Za-z0-9] as %xx
		public static string EscapeURL(string s)
		{
			if (s == null) return null;
			StringBuilder b = new StringBuilder();
			foreach (byte c in Encoding.UTF8.GetBytes(s))
			{
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')) b.Append((char)c);
				else if (c == ' ') b.Append('+');
				else b.Append('%').Append(c.ToString("x2"));
			}
			return b.ToString();
		}
	}
}
