// Stand-in for Unity's WWW and WWWForm (Unity 4), written from this game's calls; not Unity's code.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// An HTTP request made in the background with .NET's HttpClient: a GET, or a POST of a form.
	/// A coroutine that yields it waits until isDone.
	/// </summary>
	public class WWW
	{
		/// <summary>Every request goes to this machine: "host" or "host:port", from GAME_WWW_HOST, else 127.0.0.1.</summary>
		public static string ServerOverride = Environment.GetEnvironmentVariable("GAME_WWW_HOST") ?? "127.0.0.1";
		readonly Task mTask;
		string mError;
		byte[] mBytes = new byte[0];

		public WWW(string url, WWWForm form)
		{
			UriBuilder target = new UriBuilder(url);
			string[] server = ServerOverride.Split(':');
			target.Host = server[0];
			target.Port = server.Length > 1 ? int.Parse(server[1]) : 80;
			mTask = Task.Run(() => Fetch(target.Uri.ToString(), form));
		}

		public WWW(string url) : this(url, null)
		{
		}

		public bool isDone => mTask.IsCompleted;

		/// <summary>Null on success; else the message Unity gives, such as "404 Not Found" or "Couldn't resolve host 'name'".</summary>
		public string error => isDone ? mError : null;

		public byte[] bytes => isDone ? mBytes : new byte[0];
		public string text => Encoding.UTF8.GetString(bytes);

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				{
					HttpResponseMessage r;
					if (form == null)
					{
						r = await client.GetAsync(url);
					}
					else
					{
						ByteArrayContent body = new ByteArrayContent(form.data);
						body.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
						r = await client.PostAsync(url, body);
					}
					mBytes = await r.Content.ReadAsByteArrayAsync();
					if (!r.IsSuccessStatusCode)
					{
						mError = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
			}
			catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.NameResolutionError)
			{
				mError = "Couldn't resolve host '" + new Uri(url).Host + "'";
			}
			catch (HttpRequestException e) when (e.HttpRequestError == HttpRequestError.ConnectionError)
			{
				mError = "couldn't connect to host";
			}
			catch (Exception e)
			{
				mError = e.Message;
			}
		}
	}

	/// <summary>Form fields, sent URL-encoded.</summary>
	public class WWWForm
	{
		readonly List<string> mFields = new List<string>();

		public void AddField(string fieldName, string value)
		{
			mFields.Add(WebUtility.UrlEncode(fieldName) + "=" + WebUtility.UrlEncode(value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", mFields));
	}
}
