/*
 * Shows a part of a shared seekable source, from a start offset for a given length, as a stream of
 * its own. Every read first seeks the source to this segment's Position, so several segments over
 * one source keep separate places; Position moves forward by what was read and stops at End.
 */
using System.Net.Security;
using System.Runtime.CompilerServices;

namespace DataAccess
{
    internal sealed class SegmentStream : DataStream
    {
        internal SeekableSource Source;
        
        internal long Position;
        
        internal long End;

        public SegmentStream(SeekableSource source, long start, long length)
        {
            this.Source = source;
            this.Position = start;
            this.End = start + length;
            return;
        }

        public override int GetRemaining()
        {
            // Bytes left before End, cast to int.
            return (int)(this.End - this.Position);
        }

        public override int ReadByte()
        {
            if (this.Position == this.End)
            {
                return -1;
            }
            SeekableSource source = this.Source;
            SegmentStream stream = this;
            long position = this.Position;
            long next = position + 1;
            // Position is advanced before the source is read, and the seek uses the old value; the
            // mask keeps the result within 0 to 255.
            stream.Position = next;
            source.Seek(position);
            return this.Source.ReadByte() & 255;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count > this.End - this.Position)
            {
                // With nothing left, -1 is returned rather than 0.
                count = (int)(this.End - this.Position);
                if (count == 0)
                {
                    return -1;
                }
            }
            this.Source.Seek(this.Position);
            int read = this.Source.Read(buffer, offset, count);
            if (read > 0)
            {
                this.Position += read;
            }
            return read;
        }

        public override long Seek(long count)
        {
            // Skips forward only: a negative count returns 0, and a skip past End stops there, so
            // with 10 left a count of 25 returns 10.
            if (count < 0)
            {
                return 0;
            }
            if (count > this.End - this.Position)
            {
                count = this.End - this.Position;
            }
            this.Position += count;
            return count;
        }
    }
}
