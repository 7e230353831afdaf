/*
 * Sends one chunk of a Dropbox concurrent upload session as an append_v2 request, run as a queued
 * job. DropboxConcurrentUploader creates one per chunk with the session id, the chunk's start
 * offset and whether it is the last chunk; the session cursor goes in the Dropbox-API-Arg header
 * and the bytes go in the body.
 */
namespace OAuthClient
{
	internal sealed class DropboxAppendChunkJob : IRowSourceNamed
	{
		private readonly int index;

		private readonly string sessionId;

		private readonly long offset;

		private readonly byte[] data;

		private readonly bool isLast;

		private readonly ConnectionContext context;

		public DropboxAppendChunkJob(int index, string sessionId, byte[] data, long offset, bool isLast, ConnectionContext context)
		{
			this.index = index;
			this.sessionId = sessionId;
			this.offset = offset;
			this.data = data;
			this.isLast = isLast;
			this.context = context;
		}

		public void ApplyRowSource(ExecutionContext executionContext)
		{
			HttpRequestSettings settings = DropboxRequests.CreateRequest(this.context, false);
			settings.SetUrl("https://content.dropboxapi.com/2/files/upload_session/append_v2");
			settings.SetContentType("application/octet-stream");
			JsonPathWriter writer = new JsonPathWriter();
			writer.SetKeepEmpty(false);
			writer.AddPathWithType("/json/cursor/session_id", this.sessionId, JsonNodeKind<EmptyMarker>.F);
			writer.AddPathWithType("/json/cursor/offset", StringUtil2.Tj(this.offset), JsonNodeKind<EmptyMarker>.iaj);
			// close is written only for the last chunk, so earlier appends leave the session open
			// for the remaining chunks.
			if (this.isLast)
			{
				writer.AddPathWithType("/json/close", StringUtil2.Tc(this.isLast), JsonNodeKind<EmptyMarker>.m);
			}
			settings.SetHeader("Dropbox-API-Arg", writer.ToString());
			HttpRequestProcessor processor = new HttpRequestProcessor(settings);
			try
			{
				processor.q(this.data);
				processor.a();
			}
			finally
			{
				// Sits in finally so processor.Y() is reached even when the send throws.
				processor.Y();
			}
		}

		public string GetRowSourceLabel()
		{
			// index counts from 1 in the uploader, so the third chunk is labelled
			// DropboxAppendSessionJob-3.
			return "DropboxAppendSessionJob-" + this.index;
		}
	}
}
