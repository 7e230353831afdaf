/*
 * A queued job that uploads one part of a blob on its own AzureBlobClient built from the shared
 * context, and disposes that client whether or not the upload throws.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    
    /// <summary>
    /// The part number is used only in the label; the block id is the one BlobChunkUploader passed
    /// to its control client for this part.
    /// </summary>
    internal sealed class BlobUploadPartJob : IRowSourceNamed {
        
        private readonly int partNumber;
        
        private readonly string container;
        
        private readonly byte[] data;
        
        private readonly string blobName;
        
        private readonly string blockId;
        
        private readonly ConnectionContext context;
        
        public BlobUploadPartJob(int partNumber, string container, string blobName, string blockId, byte[] data, ConnectionContext context) {
            this.partNumber = partNumber;
            this.container = container;
            this.data = data;
            this.blobName = blobName;
            this.blockId = blockId;
            this.context = context;
        }
        
        public void ApplyRowSource(ExecutionContext executionContext) {
            AzureBlobClient client = new AzureBlobClient(this.context);
            try {
                client.u(this.container);
                // The data is given to c before S receives the blob name and block id.
                client.c(this.data);
                client.S(this.blobName, this.blockId);
            }
            finally {
                client.Dispose();
            }
        }
        
        /// <summary>
        /// Label such as AzureBlobUploadPartJob-3 for the third part.
        /// </summary>
        public string GetRowSourceLabel() {
            return ("AzureBlobUploadPartJob-" + this.partNumber);
        }
    }
}
