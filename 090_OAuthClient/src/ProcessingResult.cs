/*
 * Holds a status code starting at 0, a packet list and a message buffer as public fields.
 */
namespace OAuthClient {
    internal sealed class ProcessingResult : PgpOperationBase
    {
        public int status;

        public DirEntryList packetBuffer = new DirEntryList();
    
        public ByteBuffer messageBuffer = new ByteBuffer();

        public ProcessingResult()
        {
            status = 0;
        }
    }
}
