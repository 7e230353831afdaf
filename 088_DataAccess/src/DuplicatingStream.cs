/*
 * Reads from a source DataStream and writes every byte obtained to a target stream, so the target
 * receives a copy of exactly what the caller consumed. Position comes from the source. Close
 * handles the source conditionally, then flushes and closes the target, swallowing IO errors at
 * each step.
 */
using System;
using System.IO;

namespace DataAccess
{
    internal sealed class DuplicatingStream : DataStream
    {
        private DataStream target;
        private DataStream source;
        private bool closeSource = true;

        public DuplicatingStream(DataStream source, DataStream target, bool closeSource)
        {
            this.source = source;
            this.target = target;
            this.closeSource = closeSource;
        }

        public override int Position()
        {
            return source.Position();
        }

        public override int ReadByte()
        {
            int value = source.ReadByte();
            // End of stream (-1) is not copied to the target.
            if (value != -1)
            {
                target.WriteByte(value);
            }
            return value;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            count = source.Read(buffer, offset, count);
            // Only the bytes actually read are copied, so a short read copies a short block and
            // zero copies nothing.
            if (count > 0)
            {
                target.Write(buffer, offset, count);
            }
            return count;
        }

        public override void Close()
        {
            // As in CapturingStream, a capturing source is closed even when closeSource is false.
            if (closeSource || source is CapturingStream)
            {
                try
                {
                    source.Close();
                }
                catch (IOException)
                {

                }
            }
            // Flush runs before Close so copied bytes still buffered reach the target; a target
            // that is already disposed is tolerated at this step.
            try
            {
                target.Flush();
            }

            catch (IOException)
            {

            }
            catch (ObjectDisposedException)
            {

            }
            try
            {
                target.Close();
            }

            catch (IOException)
            {

            }
        }
    }
}
