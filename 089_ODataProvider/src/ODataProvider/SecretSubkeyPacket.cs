/*
 * Same as SecretKeyPacket except its constructor passes 7 to l.
 */
namespace ODataProvider
{
    internal sealed class SecretSubkeyPacket : SecretKeyPacket
    {
        public SecretSubkeyPacket() : base()
        {
            this.l(7);
        }
    }
}
