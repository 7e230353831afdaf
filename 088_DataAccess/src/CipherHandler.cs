/*
 * Wraps a CmsMessage and offers stream-to-stream operations that share one signature: an input
 * stream, an output stream and two object lists. ProcessBlock chains two of them through memory.
 * Verify writes into an in-memory buffer with a fresh list, and Transform reads that buffer back
 * and writes to the caller's output stream.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace DataAccess
{
    internal sealed class CipherHandler
    {
        /// <summary>
        /// Set once by the constructor and never replaced.
        /// </summary>
        private CmsMessage message;
        public CipherHandler(CmsMessage a)
        {
            this.message = a;
        }
        protected internal void OnOpen()
        {
        }
        protected internal void OnClose()
        {
        }
        public void Encrypt(DataStream a, DataStream b, ObjectList3 d, ObjectList3 e)
        {
        }
        public void Decrypt(DataStream a, DataStream b, ObjectList3 d, ObjectList3 e)
        {
        }
        public void Sign(DataStream a, DataStream b, ObjectList3 d, ObjectList3 e)
        {
        }
        public void Verify(DataStream a, DataStream b, ObjectList3 d, ObjectList3 e)
        {
        }
        public void Transform(DataStream a, DataStream b, ObjectList3 d, ObjectList3 e)
        {
        }
        /// <summary>
        /// The intermediate list g carries whatever Verify adds to it into Transform as that call's
        /// first list. The caller's list d feeds only Verify, and e feeds only Transform.
        /// </summary>
        public void ProcessBlock(DataStream a, DataStream b, ObjectList3 d, ObjectList3 e)
        {
            MemoryOutputStream f = new MemoryOutputStream();
            ObjectList3 g = new ObjectList3();
            this.Verify(a, f, d, g);
            MemoryInputStream i = new MemoryInputStream(f.T());
            this.Transform(i, b, g, e);
        }
    }
}
