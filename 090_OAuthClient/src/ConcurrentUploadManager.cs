/*
 * Splits a binary stream into fixed-size parts and uploads them as one multipart upload. One
 * connection opens the upload and returns its id, and each part becomes an UploadPartJob queued on
 * a JobQueue. A shared UploadPartListener counts the parts that have reported back. A second
 * connection closes the upload only after that count reaches the number of queued parts and no
 * error was stored.
 */
using System;
using MelmeTro;

namespace OAuthClient {
	/// <summary>
	/// This class provides the ability to upload big files to S3 using a 
	/// multipart job per part.
	/// </summary>
	internal sealed class ConcurrentUploadManager {
		static private readonly Object SyncRoot = new Object();
		
		private readonly ConnectionContext context;

		public ConcurrentUploadManager(ConnectionContext context) {
			this.context = context;
		}

		public void UploadMultipart(String path, BinaryValue data) {
			int chunkSizeMb = StringUtil2.kW(context.GetAttribute(@"ChunkSize"), StringUtil2.kW(context.GetConnectionProperty(@"ChunkSize"), 0xa));
			if (chunkSizeMb < 5) {
				throw new MelmeTro.MIRORELException(@"S3ConcurrentUploadManager", @"The ChunkSize should be at least 5 MB.");
			}
			// With the fallback of 0xa, a chunk size of 10 gives 10 * 1024 * 1024 = 10,485,760
			// bytes per part; values below 5 were rejected above.
			int chunkSize = (chunkSizeMb * 1024) * 1024;
			S3Connection starter = new S3Connection(context, true);
			
			String uploadId = starter.rc(path);
			int partCount = 0;
			UploadPartListener listener = new UploadPartListener();
			
			JobQueue pool = new JobQueue(listener, StringUtil2.kW(context.GetConnectionProperty(@"MaxThreads"), 5));
			try {
				while (true) { 
					byte[] buffer = new byte[chunkSize];
					int read = StringUtil2.B(data, buffer);
					
					if (read <= 0) {
						break;
					}
					// A short read, such as the last part, cuts the buffer to the bytes actually
					// read; a full read passes the buffer as is. Part numbers start at 1 because
					// of the pre-increment.
					if (read != chunkSize) { 
						ByteBuffer2 trimmed = new ByteBuffer2();
						trimmed.AppendRange(buffer, 0, read);
						buffer = trimmed.ToArray();
					}
					pool.B(new UploadPartJob(++partCount, path, uploadId, buffer, context));
				}
				
				// The loop polls until the listener's count reaches partCount. Failed parts are
				// counted too, so the wait ends even when parts fail. The do-while runs once even
				// when no part was queued.
				do { 
					lock(SyncRoot) {
						StringUtil2.uP(SyncRoot, 20);
					}
				} while(listener.GetCompletedCount() < partCount );
				
				if (listener.GetError() != null) {
					throw new MelmeTro.MIRORELException(@"S3ConcurrentUploadManager", StringUtil2.wZ(listener.GetError()));
				}
				
				S3Connection finisher = new S3Connection(context);
				finisher.a(path, uploadId);
			} finally {
				// The pool is released whether the upload completes or throws.
				pool.r();
			}
		}
	}
}
