// Stand-in for UnityEngine.WWW: really loads file:// and http(s) URLs on a background task. The
// environment variable UNITY_URL_REDIRECT ("from=to;from=to") replaces a URL prefix before loading,
// so a run can point the game's servers at this machine. A coroutine yielding it waits until the load
// is done; reading its results before then waits too. texture decodes a PNG, else stays a blank
// placeholder.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		readonly Task task;
		byte[] loaded;
		string failure;
		Texture2D loadedTexture;

		public WWW(string url)
		{
			this.url = url;
			string target = Redirect(url);
			task = Task.Run(() => Load(target));
		}

		public string url { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }

		/// <summary>Null on success, else what went wrong.</summary>
		public string error { get { task.Wait(); return failure; } }
		public byte[] bytes { get { task.Wait(); return loaded ?? new byte[0]; } }

		public string text
		{
			get
			{
				string s = Encoding.UTF8.GetString(bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public Texture2D texture
		{
			get
			{
				task.Wait();
				if (loadedTexture == null)
				{
					loadedTexture = new Texture2D();
					if (loaded != null) loadedTexture.LoadImage(loaded);
				}
				return loadedTexture;
			}
		}

		public void Dispose() { }

		/// <summary>The URL with the first matching prefix of UNITY_URL_REDIRECT replaced.</summary>
		static string Redirect(string url)
		{
			string rules = Environment.GetEnvironmentVariable("UNITY_URL_REDIRECT");
			if (string.IsNullOrEmpty(rules)) return url;
			foreach (string rule in rules.Split(';'))
			{
				int eq = rule.IndexOf('=');
				if (eq <= 0) continue;
				string from = rule.Substring(0, eq);
				if (url.StartsWith(from, StringComparison.Ordinal)) return rule.Substring(eq + 1) + url.Substring(from.Length);
			}
			return url;
		}

		async Task Load(string target)
		{
			try
			{
				if (target.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
				{
					loaded = await File.ReadAllBytesAsync(FilePath(target));
					return;
				}
				using (HttpResponseMessage response = await client.GetAsync(target))
				{
					loaded = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
		}

		/// <summary>The local path of a file URL: "file:///a", "file:////a" and "file://a" all give "/a"; "file:///C:/a" gives "C:/a".</summary>
		static string FilePath(string url)
		{
			string path = "/" + Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
			return path.Length > 2 && path[2] == ':' ? path.Substring(1) : path;
		}
	}
}
