/*
 * Same as SecretKeyPacket except the constructor passes 7 to Y.
 */
namespace OAuthClient
{
    internal sealed class SecretSubkeyPacket : SecretKeyPacket
    {
        public SecretSubkeyPacket()
        {
            Y(7);
        }
    }
}
