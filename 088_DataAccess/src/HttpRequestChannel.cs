namespace DataAccess
{
	/// <summary>
	/// The HTTP request base of the DNS-over-HTTPS transport (HttpsTransport, a channel: it casts itself to ChannelBase and
	/// overrides its events), under the short names it calls as 090's DohChannel calls its base: ad the URL (090's lg), Y the
	/// body (j), rr its content type (TJ), aX the Accept header (lR), ar the method (lY: 1 GET, 2 POST) and bZ the request
	/// sent and its response body read (gt), the remote host and port then those of the URL (cm/VX).
	/// </summary>
	internal abstract class HttpRequestChannel : ChannelBase
	{
		private string url = "";
		private byte[] body;
		private string contentType;
		private string accept;
		private int method = 1;

		protected HttpRequestChannel(object userref, object parentLock) : base(userref, parentLock)
		{
		}

		public void ad(string value) { url = value ?? ""; }

		public void Y(byte[] data, int offset, int length)
		{
			body = new byte[length];
			System.Array.Copy(data, offset, body, 0, length);
		}

		public void rr(string value) { contentType = value; }

		public void aX(string value) { accept = value; }

		public void ar(int value) { method = value; }

		public byte[] bZ()
		{
			System.Uri uri = new System.Uri(url);
			vX(uri.Host);
			WW(uri.Port);
			using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
			using (System.Net.Http.HttpRequestMessage request = new System.Net.Http.HttpRequestMessage(method == 2 ? System.Net.Http.HttpMethod.Post : System.Net.Http.HttpMethod.Get, uri))
			{
				if (u > 0)
				{
					client.Timeout = System.TimeSpan.FromSeconds(u);
				}
				if (accept != null)
				{
					request.Headers.TryAddWithoutValidation("Accept", accept);
				}
				if (method == 2 && body != null)
				{
					request.Content = new System.Net.Http.ByteArrayContent(body);
					if (contentType != null)
					{
						request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
					}
				}
				try
				{
					using (System.Net.Http.HttpResponseMessage response = client.Send(request))
					{
						if (!response.IsSuccessStatusCode)
						{
							throw new EdiException((int)response.StatusCode, response.ReasonPhrase ?? "");
						}
						using (System.IO.MemoryStream buffer = new System.IO.MemoryStream())
						{
							response.Content.ReadAsStream().CopyTo(buffer);
							return buffer.ToArray();
						}
					}
				}
				catch (System.Exception ex) when (!(ex is EdiException))
				{
					throw new EdiException(ex);
				}
			}
		}
	}
}
