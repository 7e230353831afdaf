/*
 * A queued job that sends one chunk as a PATCH append to a Data Lake file URL at a fixed byte
 * position, using a new DataLakeRequest so jobs share no request state.
 */
namespace OAuthClient {
    using EvdeFen.Sql;
    using MelmeTro;
    using System.Linq;
    
    internal sealed class DataLakeAppendJob : IRowSourceNamed {
        
        private readonly int jobNumber;
        
        private readonly string url;
        
        /// <summary>
        /// Byte offset of this chunk in the file, computed by DataLakeUploader as the total length
        /// of the earlier chunks.
        /// </summary>
        private readonly long position;
        
        private readonly byte[] data;
        
        private readonly ConnectionContext context;
        
        public DataLakeAppendJob(int jobNumber, string url, byte[] data, long position, ConnectionContext context) {
            this.jobNumber = jobNumber;
            this.url = url;
            this.position = position;
            this.data = data;
            this.context = context;
        }
        
        public void ApplyRowSource(ExecutionContext executionContext) {
            // For URL U and position 20971520, the request goes to
            // U?action=append&position=20971520&timeout=901.
            new DataLakeRequest().RequestWithBody(this.context.GetConnection(), this.context.GetItem(), string.Concat(new object[] {
                            this.url,
                            "?action=append&position=",
                            this.position,
                            "&timeout=901"}), this.context.GetUriSetting("ADLGen2Account"), "PATCH", null, this.data);
        }
        
        /// <summary>
        /// Label such as AzureDataLakeGen2AppendSessionJob-2 for the second chunk.
        /// </summary>
        public string GetRowSourceLabel() {
            return ("AzureDataLakeGen2AppendSessionJob-" + this.jobNumber);
        }
    }
}
