/*
 * Holds one packet's header bytes, body buffer and tag. A single Load call fills them from a byte
 * array with its length, a source buffer and a tag.
 */
namespace ODataProvider {
internal sealed class PgpBufferedPacket : AmqpObject {

        private int packetTag;

        private ByteBuffer header = new ByteBuffer();
        private ByteBuffer body = new ByteBuffer();

        public PgpBufferedPacket()
        {

        }

        public void Load(byte[] data, int length, ByteBuffer source, int tag)
        {
            header.K(data, length);
            body.C(source);
            packetTag = tag;
        }
    }
}
