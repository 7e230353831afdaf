/*
 * Reads bytes from an archive: SliceStream exposes a bounded window of a SeekableSource, and
 * DecryptingStream wraps another IDataStream to undo a ZIP-style password cipher one byte at a
 * time. The decrypting stream consumes a 12-byte header when it is built, and every later byte
 * updates the shared Keys state in order, so it can only read forward.
 */
using SqlFunctions;
namespace SqlFunctions
{
    internal sealed class DecryptingStream : IDataStream
    {
        internal IDataStream Inner;
        internal ZipCryptoKeys Keys;
        internal long Crc;
        internal long ModifiedTime;
        public DecryptingStream(IDataStream inner, byte[] password, long crc, long modifiedTime)
        {
            Inner = inner;
            this.Keys = new ZipCryptoKeys(password);
            Crc = crc;
            ModifiedTime = modifiedTime;
            // Reading the header here makes a wrong password fail in the constructor, before any
            // data is returned.
            ReadHeader();
        }

        private void ReadHeader()
        {
            // All 12 header bytes go through the key state, even though only the last one is
            // checked.
            for (int index = 0; index < 12; index++)
            {
                int value = Inner.ReadByte();
                if (index == 11)
                {
                    byte check = (byte)(value ^ this.Keys.c());
                    byte crcByte = (byte)(Crc >> 24);
                    byte timeByte = (byte)(ModifiedTime >> 8);
                    // Either byte passes; e.g. Crc 0x1A2B3C4D gives 0x1A and ModifiedTime 0x5E6F
                    // gives 0x5E.
                    if (check != crcByte && check != timeByte)
                    {
                        throw new CngException(105, "The password supplied is incorrect.");
                    }
                }
                // The decrypted byte, not the stored one, is fed back to Keys.
                this.Keys.v((byte)(value ^ this.Keys.c()));
            }
        }

        public override int ReadByte()
        {
            int value = Inner.ReadByte();
            // End of input returns without touching Keys, so the key state stays in step.
            if (value == -1)
            {
                return -1;
            }
            int plain = value & 255 ^ this.Keys.c();
            this.Keys.v((byte)plain);
            return plain & 255;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int read = Inner.Read(buffer, offset, count);
            for (int i = 0; i < read; i++)
            {
                // Decrypts in place, then feeds the decrypted byte to Keys.
                buffer[offset + i] = (byte)(buffer[offset + i] & 255 ^ this.Keys.c());
                this.Keys.v(buffer[offset + i]);
            }
            return read;
        }
    }

    internal sealed class SliceStream : IDataStream
    {
        internal SeekableSource Source;
        internal long Position;
        internal long End;
        public SliceStream(SeekableSource source, long start, long length)
        {
            this.Source = source;
            Position = start;
            End = start + length;
        }

        public override int Length()
        {
            // Returns the bytes remaining from Position, not the slice's full size.
            return (int)(End - Position);
        }

        public override int ReadByte()
        {
            if (Position == End)
            {
                return -1;
            }
            this.Source.i(Position++);
            return this.Source.d() & 255;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            // A request past the window is clamped, and -1 is returned only once nothing remains.
            if (count > End - Position)
            {
                count = (int)(End - Position);
                if (count == 0)
                {
                    return -1;
                }
            }
            this.Source.i(Position);
            int read = this.Source.a(buffer, offset, count);
            // A non-positive result from the source leaves Position unchanged.
            if (read > 0)
            {
                Position += read;
            }
            return read;
        }

        public override long Seek(long offset)
        {
            // Skips forward only. A negative offset moves nothing and returns 0.
            if (offset < 0L)
            {
                return 0L;
            }
            if (offset > End - Position)
            {
                // e.g. Position 10, End 50, offset 100 moves 40 and returns 40.
                offset = End - Position;
            }
            Position += offset;
            return offset;
        }
    }
}
