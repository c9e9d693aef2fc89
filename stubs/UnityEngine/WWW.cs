// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm — real HTTP through HttpClient,
// form fields URL-encoded as a browser posts them. A coroutine that yields a WWW resumes once it is done.
using System;
using System.Collections;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {

	/// <summary>Form fields, sent as application/x-www-form-urlencoded.</summary>
	public sealed class WWWForm {
		private readonly StringBuilder body = new StringBuilder();

		public void AddField(string fieldName, string value) {
			if (body.Length > 0)
				body.Append('&');
			body.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? ""));
		}

		/// <summary>The encoded fields.</summary>
		public byte[] data { get { return Encoding.UTF8.GetBytes(body.ToString()); } }

		/// <summary>A new table with the form's Content-Type header.</summary>
		public Hashtable headers {
			get {
				Hashtable h = new Hashtable();
				h["Content-Type"] = "application/x-www-form-urlencoded";
				return h;
			}
		}
	}

	/// <summary>A GET (no data) or POST request, started at once; isDone, then text or error.</summary>
	public sealed class WWW {
		private static readonly HttpClient client = new HttpClient();
		private readonly Task task;
		private byte[] _bytes = new byte[0];
		private string _error;

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }

		public WWW(string url, byte[] postData, Hashtable headers) {
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null) {
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
			}
			if (headers != null)
				foreach (DictionaryEntry h in headers) {
					string name = h.Key.ToString(), value = h.Value == null ? "" : h.Value.ToString();
					if (!request.Headers.TryAddWithoutValidation(name, value) && request.Content != null) {
						request.Content.Headers.Remove(name);
						request.Content.Headers.TryAddWithoutValidation(name, value);
					}
				}
			task = Send(request);
		}

		private async Task Send(HttpRequestMessage request) {
			try {
				using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false)) {
					_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		public bool isDone { get { return task.IsCompleted; } }
		/// <summary>Null on success; else the failure (e.g. "404 Not Found" or the connection error).</summary>
		public string error { get { return isDone ? _error : null; } }
		/// <summary>The body as UTF-8 text ("" until done).</summary>
		public string text { get { return isDone ? Encoding.UTF8.GetString(_bytes) : ""; } }
	}
}
