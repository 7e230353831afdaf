/*
 * Uploads an object to Google Cloud Storage through a resumable session. Upload first opens the
 * session, whose URL comes back in the location header, then sends the content either as one
 * request or in chunks, each with a Content-Range header; GetChunkSize chooses between the two.
 * Chunks are read one ahead so the last chunk can state the total size.
 */
using System;

namespace OAuthClient
{
	internal sealed class GoogleCloudUploader
	{
		private readonly ConnectionContext context;

		public GoogleCloudUploader(ConnectionContext context)
		{
			this.context = context;
		}

		public void Upload(string bucket, string objectName, BinaryValue content, HeaderCollection metadata)
		{
			int chunkSize = this.GetChunkSize();
			string sessionUrl = this.StartResumableSession(bucket, objectName, metadata);
			if (chunkSize == -1)
			{
				// -1 sends everything in one request: 500 bytes give the range bytes 0-499/500.
				byte[] data = StringUtil2.k(content);
				this.SendChunk(sessionUrl, data, string.Concat(new object[]
				{
					"bytes 0-",
					data.Length - 1,
					"/",
					data.Length
				}));
				return;
			}
			long position = 0L;
			byte[] chunk = new byte[chunkSize];
			int read = StringUtil2.B(content, chunk);
			if (read <= 0)
			{
				this.SendChunk(sessionUrl, new byte[0], "bytes */0");
				return;
			}
			while (read > 0)
			{
				if (read != chunkSize)
				{
					ByteBuffer2 trimmed = new ByteBuffer2();
					trimmed.AppendRange(chunk, 0, read);
					chunk = trimmed.ToArray();
				}
				string start = StringUtil2.Tj(position);
				position += (long)read;
				string end = StringUtil2.Tj(position - 1L);
				byte[] next = new byte[chunkSize];
				read = StringUtil2.B(content, next);
				string total = (read <= 0) ? StringUtil2.Tj(position) : "*";
				string range = string.Concat(new string[]
				{
					"bytes ",
					start,
					"-",
					end,
					"/",
					total
				});
				this.SendChunk(sessionUrl, chunk, range);
				chunk = next;
			}
		}

		private int GetChunkSize()
		{
			int chunkSizeMb = StringUtil2.kW(this.context.GetAttribute("ChunkSize"), StringUtil2.kW(this.context.GetConnectionProperty("ChunkSize"), 8));
			int result;
			if (chunkSizeMb == -1)
			{
				// -1 is kept as the single-request flag; other values are MiB, so 8 gives 8388608
				// bytes.
				result = -1;
			}
			else
			{
				result = chunkSizeMb * 1024 * 1024;
			}
			// A ChunkSizeB attribute overrides the MiB setting in bytes, even -1, and int.Parse
			// throws if it is not a whole number.
			if (!StringUtil2.Tk(this.context.GetAttribute("ChunkSizeB")))
			{
				result = int.Parse(this.context.GetAttribute("ChunkSizeB"));
			}
			return result;
		}

		private void SendChunk(string url, byte[] data, string range)
		{
			HttpRequestSettings settings = new HttpRequestSettings(this.context.GetItem(), this.context.GetLogger());
			settings.SetUrl(url);
			settings.SetAuthorization("Bearer " + this.context.GetAttribute("token"));
			settings.SetHeader("Content-Range", range);
			settings.SetContentType("application/octet-stream");
			HttpRequestProcessor processor = new HttpRequestProcessor(settings);
			processor.q(data);
			try
			{
				processor.H();
			}
			catch (Exception ex)
			{
				// An exception matching 308 Resume Incomplete through En is not a failure here,
				// since intermediate chunks are answered that way; any other is wrapped in
				// TimeParseException.
				if (!StringUtil2.En(StringUtil2.wZ(ex), "308 Resume Incomplete", true))
				{
					throw new TimeParseException(ex);
				}
			}
			finally
			{
				processor.Y();
			}
		}

		private string StartResumableSession(string bucket, string objectName, HeaderCollection metadata)
		{
			HttpRequestSettings settings = new HttpRequestSettings(this.context.GetItem(), this.context.GetLogger());
			settings.SetAuthorization("Bearer " + this.context.GetAttribute("token"));
			settings.SetUrl("https://storage.googleapis.com/upload/storage/v1/b/" + StringUtil2.TZ(bucket) + "/o?uploadType=resumable&name=" + StringUtil2.TZ(objectName));
			settings.SetContentType("application/json");
			HttpRequestProcessor processor = new HttpRequestProcessor(settings);
			string result;
			try
			{
				JsonPathWriter writer = new JsonPathWriter();
				writer.SetKeepEmpty(false);
				// Both holds are set to false explicitly in the object metadata.
				writer.AddPathWithType("/json/temporaryHold", "false", JsonNodeKind<EmptyMarker>.m);
				writer.AddPathWithType("/json/eventBasedHold", "false", JsonNodeKind<EmptyMarker>.m);
				AttributeEnumerator keys = StringUtil2.jd(metadata);
				while (keys.nwb())
				{
					string key = (string)keys.nwm();
					// Only keys listed in AllowedMetadataKeys reach the JSON body, so contentType
					// is the only caller-supplied key that can be sent.
					if (StringUtil2.ET(GoogleCloudUploader.AllowedMetadataKeys, key, false))
					{
						string value = (string)metadata.k(key);
						if (!StringUtil2.Tk(value))
						{
							writer.AddPathWithType("/json/" + key, value, JsonNodeKind<EmptyMarker>.F);
						}
					}
				}
				processor.P(writer.ToString());
				processor.a();
				// The session URL that every chunk is sent to is taken from the location entry of
				// processor.i().
				result = processor.i().k("location").ToString();
			}
			finally
			{
				processor.Y();
			}
			return result;
		}

		private static readonly string[] AllowedMetadataKeys = new string[]
		{
			"contentType"
		};
	}
}
