/*
 * Wraps a DataStream so that every byte read through it is also passed to a LogFileWriter under a
 * fixed name, while position and return values come straight from the wrapped stream. An optional
 * header is written once at construction, and Close decides whether the wrapped stream is closed
 * as well.
 */
using System.IO;

namespace DataAccess
{
    internal sealed class CapturingStream : DataStream
    {
        private string name = "";
        private bool closeInner = true;

        /// <summary>
        /// One-byte buffer reused by every ReadByte call, so a single byte can be handed to
        /// WriteRange without allocating a new array each time.
        /// </summary>
        private byte[] singleByte = new byte[1];

        private LogFileWriter logWriter;
        private DataStream inner;

        public CapturingStream(DataStream inner, LogFileWriter logWriter, string name) : this(inner, logWriter, name, null, true)
        {

        }

        public CapturingStream(DataStream inner, LogFileWriter logWriter, string name, string header, bool closeInner)
        {
            this.inner = inner;
            this.logWriter = logWriter;
            if (name == null) name = "";
            this.name = name;
            this.closeInner = closeInner;
            // The header is written only when a writer exists and the header is non-empty; the
            // three-argument constructor passes null, so it writes no header.
            if (this.logWriter != null && header != null && header.Length > 0)
                this.logWriter.WriteText(this.name, header);
        }

        public override int Position()
        {
            return inner.Position();
        }

        public override int ReadByte()
        {
            int value = inner.ReadByte();
            // -1 marks end of stream and is not logged; any other value is 0 to 255, and the mask
            // keeps that low byte.
            if (value != -1)
            {
                singleByte[0] = (byte)(value & 0xFF);
                if (logWriter != null)
                    logWriter.WriteRange(name, singleByte, 0, 1);
            }
            return value;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            count = inner.Read(buffer, offset, count);
            // Only the count actually returned is logged, which can be less than requested; a
            // zero-length read logs nothing.
            if (count > 0 && logWriter != null)
            {
                logWriter.WriteRange(name, buffer, offset, count);
            }
            return count;
        }

        public override void Close()
        {
            // A nested CapturingStream is closed even when closeInner is false, so closing passes
            // down a chain of capturing wrappers; an IOException from the close is swallowed.
            if (closeInner || inner is CapturingStream)
            {
                try
                {
                    inner.Close();
                }

                catch (IOException)
                {

                }
            }
        }
    }
}
