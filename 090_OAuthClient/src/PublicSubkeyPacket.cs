/*
 * Same as PublicKeyPacket, but its constructor then passes 14 to base.Y.
 */
namespace OAuthClient
{
    internal sealed class PublicSubkeyPacket : PublicKeyPacket
    {
        public PublicSubkeyPacket() : base()
        {
            base.Y( 14 );
        }
    }
}
