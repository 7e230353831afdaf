namespace ODataProvider {
    /// <summary>
    /// The protocol byte buffer of the driver's AMQP, SSH/SFTP and QUIC code (088's readable twin:
    /// PacketBuffer3). What PayloadBlock calls: the buffer over a received array, B a
    /// 16-bit big-endian integer (AmqpFrame reads the frame's channel with it, QUIC a two-byte packet
    /// number, both masked with 65535) and Se the next count bytes; a read past the data is
    /// "Packet too short." as 089's PacketBuffer2 words it.
    /// </summary>
    internal partial class AmqpBuffer {
        protected internal byte[] Data;
        protected internal int Length;
        protected internal int Position;

        internal AmqpBuffer(byte[] data) {
            Data = data;
            Length = data.Length;
        }

        private void EnsureReadable(int count) {
            if (count < 0 || Position + count > Length) {
                throw new ProtocolException(0, "Packet too short.");
            }
        }

        public short B() {
            EnsureReadable(2);
            short value = (short)((Data[Position] << 8) | Data[Position + 1]);
            Position += 2;
            return value;
        }

        public byte[] Se(int count) {
            EnsureReadable(count);
            byte[] result = new byte[count];
            System.Array.Copy(Data, Position, result, 0, count);
            Position += count;
            return result;
        }
    }
}
