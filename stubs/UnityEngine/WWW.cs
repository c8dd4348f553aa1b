// Stand-in for the Unity engine: WWW, an HTTP request over HttpClient that runs in the background, is polled through
// isDone and can be yielded in a coroutine (it is an IEnumerator that keeps going until the request is done).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public partial class WWW : IEnumerator, IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		private readonly CancellationTokenSource cancel = new CancellationTokenSource();
		private volatile bool done;
		private string responseText = "";

		public string url { get; private set; }
		public string error { get; private set; }

		// "STATUS" holds the status line; header names match in any case, so "Etag" finds "ETag".
		public Dictionary<string, string> responseHeaders { get; private set; }

		public WWW(string url) : this(url, null, new Dictionary<string, string>())
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		// Null data is a GET; any data, even empty, is a POST of those bytes.
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			System.Threading.Tasks.Task.Run(() => Send(postData, headers));
		}

		public bool isDone
		{
			get { return done; }
		}

		public string text
		{
			get { return done ? responseText : ""; }
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		private async System.Threading.Tasks.Task Send(byte[] postData, Dictionary<string, string> headers)
		{
			try
			{
				HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
				if (postData != null)
				{
					request.Content = new ByteArrayContent(postData);
				}
				if (headers != null)
				{
					foreach (KeyValuePair<string, string> header in headers)
					{
						if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
						{
							request.Content.Headers.Remove(header.Key);
							request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
				}
				using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
				{
					int code = (int)response.StatusCode;
					responseHeaders["STATUS"] = string.Format("HTTP/{0}.{1} {2} {3}", response.Version.Major, response.Version.Minor, code, response.ReasonPhrase);
					foreach (KeyValuePair<string, HeaderStringValues> header in response.Headers.NonValidated)
					{
						responseHeaders[header.Key] = header.Value.ToString();
					}
					foreach (KeyValuePair<string, HeaderStringValues> header in response.Content.Headers.NonValidated)
					{
						responseHeaders[header.Key] = header.Value.ToString();
					}
					responseText = Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync(cancel.Token)).TrimStart('\uFEFF');
					if (code >= 400)
					{
						error = code + " " + response.ReasonPhrase;
					}
				}
			}
			catch (HttpRequestException ex) when (ex.InnerException is SocketException)
			{
				error = "Cannot connect to destination host";
			}
			catch (Exception ex)
			{
				error = ex.Message;
			}
			done = true;
		}

		public void Dispose()
		{
			cancel.Cancel();
		}

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return !done;
		}

		public void Reset()
		{
		}
	}
}
