/*
 * Presents a list of streams as one forward-only, read-only stream. Reads pull bytes one at a time
 * from each inner stream in list order, and move to the next stream when ReadByte returns -1. One
 * lazily created enumerator keeps the read cursor across Read calls, and Dispose also disposes
 * every inner stream.
 */
namespace DataAccess
{
    using System.IO;
    using System.Collections.Generic;

    internal sealed class ConcatenatedStream:Stream
    {
        /// <summary>
        /// Inner streams in read order; reading and disposal skip null entries.
        /// </summary>
        private List<Stream> streams;
        /// <summary>
        /// Count of bytes handed out so far; only the enumerator advances it.
        /// </summary>
        private long position;
        /// <summary>
        /// Created on the first Read and kept, so each later read resumes where the previous one
        /// stopped.
        /// </summary>
        private IEnumerator<int> reader;
        public ConcatenatedStream()
        {
            this.streams=new List<Stream>();
        }

        public override bool CanRead
        {

            get {
                
                return true;
            }
        }

        public override bool CanSeek
        {

            get {
                
                return false;
            }
        }

        public override bool CanWrite
        {

            get {
                
                return false;
            }
        }

        public override void Flush()
        {
        }

        public override long Length
        {

            get {
                // Sum of the inner lengths, so each inner stream must support Length: streams of 3
                // and 5 bytes give 8.
                long total=0;
                if(this.streams!=null) 
                for(int index=0;index<this.streams.Count;index++)
                {
                    Stream stream=this.streams[index];
                    total+=stream.Length;
                }

                return total;
            }
        }

        public override long Position
        {
            get {
                return this.position;
            }

            set {
            }
        }

        /// <summary>
        /// The iterator body runs only as MoveNext is called, so position grows by one per byte
        /// actually delivered. Once the last stream is drained, MoveNext keeps returning false.
        /// </summary>
        private IEnumerator<int> ReadBytes()
        {
            for (int index=0; index < this.streams.Count; index++)
            {
                Stream current=this.streams[index];
                if (current!=null)
                {
                    int value=current.ReadByte();
                    while (value!=-1)
                    {
                        this.position++;
                        yield return value;
                        value=current.ReadByte();
                    }
                }
            }
        }

        /// <summary>
        /// Fills up to count bytes starting at offset. Slots outside the buffer are skipped rather
        /// than thrown on. The result counts only bytes written and is 0 once every stream is
        /// exhausted.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if(this.reader==null) this.reader=this.ReadBytes();
            int read=0;
            if (buffer!=null)
            for (int index=0; index < count; index++)
            {
                int target=offset + index;
                // The bounds test comes before MoveNext, so no byte is taken from the sources for
                // a slot that cannot hold it.
                if (target >= 0 && target < buffer.Length && this.reader.MoveNext())
                {
                    read++;
                    buffer[target]=(byte)this.reader.Current;
                }
            }
            return read;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return 0L;
        }

        public override void SetLength(long value)
        {
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Inner streams are disposed together with this one and must not be used afterwards.
            base.Dispose(disposing);
            if (this.streams!=null)
                for (int index=0; index < this.streams.Count; index++)
                {
                    Stream stream=this.streams[index];
                    if (stream!=null) stream.Dispose();
                }
        }
    }
}
