using System;
using System.Collections;
using System.Net.Http;
using System.Text;

namespace SqlFunctions
{
	/// <summary>The listener of a request's answer (PayloadListener, NoOpResponseListener, TimedLogSink): the body's chunks,
	/// type 1 the response, as PayloadListener keeps them (the only member of the three implementers that the executor's
	/// callers need for an answer: RequestBase.Execute reads what it gathered); the others hear nothing.</summary>
	internal partial interface ResultListener
	{
		void WriteChunk(int type, long offset, int length, byte[] payload) { }
	}

	/// <summary>
	/// The HTTP request of a ConnectionSettings3 (held by no part), over .NET's HttpClient; its callers are RequestBase (Execute/Get: the
	/// listener is set, Send(method), then taken off), PayloadListener and LifecycleListener (ytz.cs: the result and the
	/// stream listener), OAuthSession2 and GoogleStorageTokenStore. It uses the settings' URL, headers
	/// (BuildRequestHeaders: Authorization, User-Agent, Accept, Content-Type, ...) and time-out in seconds; the body is the
	/// one set by SetUrl, which every caller passes a request body (OAuthSession2's form and OAuth 1.0 body, while the
	/// URL goes to the settings' SetUrl), else the settings' post data. The answer's body goes to the result listener
	/// (WriteChunk) and the stream listener (WriteRange) as type 1; GetContentType gives the answer's content type; a
	/// status outside 2xx is an HttpStatusException; Reset forgets the body and the answer.
	/// </summary>
	internal partial class RequestExecutor
	{
		private readonly ConnectionSettings3 settings;
		private ResultListener resultListener;
		private IBulkWriter streamListener;
		private string body;
		private string contentType = "";

		public RequestExecutor(ConnectionSettings3 settings) { this.settings = settings; }

		public void SetResultListener(ResultListener listener) { resultListener = listener; }

		public void SetStreamListener(IBulkWriter listener) { streamListener = listener; }

		public void Send(string method)
		{
			string data = body ?? settings.GetPostData();
			cancel = new System.Threading.CancellationTokenSource();
			using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(settings.GetTimeout() > 0 ? settings.GetTimeout() : 60) })
			using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), settings.GetUrl()))
			{
				string type = null;
				foreach (DictionaryEntry header in settings.BuildRequestHeaders())
				{
					if (string.Equals((string)header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						type = (string)header.Value;
					}
					else
					{
						request.Headers.TryAddWithoutValidation((string)header.Key, (string)header.Value);
					}
				}
				if (!string.IsNullOrEmpty(data))
				{
					request.Content = new ByteArrayContent(Encoding.UTF8.GetBytes(data));
					if (type != null)
					{
						request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
					}
				}
				using (HttpResponseMessage response = client.SendAsync(request, cancel.Token).GetAwaiter().GetResult())
				{
					contentType = response.Content.Headers.ContentType == null ? "" : response.Content.Headers.ContentType.ToString();
					byte[] answer = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode)
					{
						throw new HttpStatusException((int)response.StatusCode, "HTTP protocol error. " + (int)response.StatusCode + " " + response.ReasonPhrase);
					}
					if (resultListener != null)
					{
						resultListener.WriteChunk(1, 0, answer.Length, answer);
					}
					if (streamListener != null)
					{
						streamListener.WriteRange(1, answer, 0, answer.Length);
					}
				}
			}
		}
	}
}
