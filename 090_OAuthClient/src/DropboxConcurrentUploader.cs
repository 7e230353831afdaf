/*
 * Uploads a stream to Dropbox in fixed-size chunks sent in parallel through one concurrent upload
 * session. UploadChunked starts the session, queues a DropboxAppendChunkJob per chunk on a
 * JobQueue whose listener is an UploadSessionTracker, waits until the tracker has seen every job
 * end, then finishes the session at the total byte count. StartSession and FinishSession share one
 * HttpRequestSettings object, so the finish request keeps the octet-stream content type set at
 * start and replaces the URL and Dropbox-API-Arg header.
 */
namespace OAuthClient
{
	internal sealed class DropboxConcurrentUploader
	{
		private readonly ConnectionContext context;

		public DropboxConcurrentUploader(ConnectionContext context)
		{
			this.context = context;
		}

		public void UploadChunked(string path, BinaryValue content)
		{
			int chunkSizeMb = StringUtil2.kW(this.context.GetAttribute("ChunkSize"), StringUtil2.kW(this.context.GetConnectionProperty("ChunkSize"), 4));
			// Chunks are counted in MiB and must be a nonzero multiple of 4: 8 passes and gives 8
			// × 1024 × 1024 = 8388608 bytes, while 6 is rejected before any request is made.
			if (chunkSizeMb == 0 || chunkSizeMb % 4 != 0)
			{
				throw new MelmeTro.MIRORELException("DropboxConcurrentUploadManager", "The specified chunk size is not a multiple of 4. The data uploaded with concurrent sessions must be multiple of 4194304bytes.");
			}
			int chunkSize = chunkSizeMb * 1024 * 1024;
			HttpRequestSettings settings = DropboxRequests.CreateRequest(this.context, false);
			// The session is started before the queue exists, so a failed start throws without any
			// job being queued.
			string sessionId = this.StartSession(settings);
			long offset = 0L;
			int jobCount = 0;
			UploadSessionTracker tracker = new UploadSessionTracker();
			JobQueue jobQueue = new JobQueue(tracker, StringUtil2.kW(this.context.GetConnectionProperty("MaxThreads"), 5));
			try
			{
				for (; ; )
				{
					byte[] buffer = new byte[chunkSize];
					int read = StringUtil2.B(content, buffer);
					// A short read marks the last chunk; it is trimmed so only the bytes read are
					// sent and the job closes the session. If the length is an exact multiple, an
					// empty chunk is marked last.
					if (read != chunkSize)
					{
						ByteBuffer2 trimmed = new ByteBuffer2();
						trimmed.AppendRange(buffer, 0, read);
						buffer = trimmed.ToArray();
					}
					// offset is passed before it is advanced, so each job carries the byte where
					// its chunk starts: with 4 MiB chunks and 10 MiB of content the jobs start at
					// 0, 4194304 and 8388608, and the finish offset is 10485760.
					jobQueue.B(new DropboxAppendChunkJob(++jobCount, sessionId, buffer, offset, read != chunkSize, this.context));
					offset += (long)read;
					if (read != chunkSize)
					{
						break;
					}
				}
				// Polls until the tracker's count reaches jobCount; the tracker counts failed jobs
				// as ended too, so a failure does not keep this loop waiting.
				do
				{
					lock (DropboxConcurrentUploader.syncRoot)
					{
						StringUtil2.uP(DropboxConcurrentUploader.syncRoot, 20);
					}
				}
				while (tracker.GetCompletedCount() < jobCount);
				// The finish request is sent only when no job recorded a failure; otherwise the
				// recorded failure's message is thrown.
				if (tracker.GetFailure() != null)
				{
					throw new MelmeTro.MIRORELException("DropboxConcurrentUploadManager", StringUtil2.wZ(tracker.GetFailure()));
				}
				DropboxConcurrentUploader.FinishSession(path, settings, sessionId, offset);
			}
			finally
			{
				jobQueue.r();
			}
		}

		private static void FinishSession(string path, HttpRequestSettings settings, string sessionId, long offset)
		{
			settings.SetUrl("https://content.dropboxapi.com/2/files/upload_session/finish");
			JsonPathWriter writer = new JsonPathWriter();
			writer.SetKeepEmpty(false);
			writer.AddPathWithType("/json/cursor/session_id", sessionId, JsonNodeKind<EmptyMarker>.F);
			writer.AddPathWithType("/json/cursor/offset", StringUtil2.Tj(offset), JsonNodeKind<EmptyMarker>.iaj);
			writer.AddPathWithType("/json/commit/path", path, JsonNodeKind<EmptyMarker>.F);
			writer.AddPathWithType("/json/commit/mode", "overwrite", JsonNodeKind<EmptyMarker>.F);
			settings.SetHeader("Dropbox-API-Arg", writer.ToString());
			HttpRequestProcessor processor = new HttpRequestProcessor(settings);
			new ReceiverAdapter().Y(processor);
		}

		private string StartSession(HttpRequestSettings settings)
		{
			settings.SetUrl("https://content.dropboxapi.com/2/files/upload_session/start");
			settings.SetContentType("application/octet-stream");
			JsonPathWriter writer = new JsonPathWriter();
			writer.SetKeepEmpty(false);
			settings.SetHeader("Dropbox-API-Arg", "{\"session_type\":\"concurrent\"}");
			string response = new ReceiverAdapter().Y(new HttpRequestProcessor(settings));
			FormattedFileParser parser = new FormattedFileParser();
			parser.u(true);
			parser.E(response);
			parser.x();
			parser.OU("/json/session_id");
			return StringUtil2.LV(parser.dp(), true);
		}

		private static object syncRoot = new object();
	}
}
