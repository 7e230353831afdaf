/*
 * Uploads one part of a multipart upload. Each run builds its own S3Connection, sets the part
 * bytes and content type, and sends the part by its number and the upload id. The connection is
 * disposed even when sending fails, and the job's label is S3UploadPartJob- followed by the part
 * number.
 */
using System;

namespace OAuthClient {
	internal sealed class UploadPartJob : IRowSourceNamed {
		private readonly int partNumber;
		private readonly byte[] data;
		private readonly String path;
		private readonly String uploadId;
		private readonly ConnectionContext context;
		public UploadPartJob(int partNumber, String path, String uploadId, byte[] data, ConnectionContext context) {
			this.partNumber = partNumber;
			this.data = data;
			this.path = path;
			this.uploadId = uploadId;
			this.context = context;
		}
		public void ApplyRowSource(ExecutionContext execution) {
			S3Connection connection = new S3Connection(context);
			
			try {
				connection.c(data);
				connection.P(S3RequestConfigurator.GetContentType(path, context.GetAttribute(@"ExtensionMap")));
				connection.E(path, partNumber, uploadId);
			} finally {
				connection.Dispose();
			}
		}
		public String GetRowSourceLabel() {
			return @"S3UploadPartJob-" + partNumber;
		}
	}
}
