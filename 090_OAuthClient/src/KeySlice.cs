/*
 * Immutable pair of a cursor over a key's bytes and that key's length, built by ElementCursor.
 */
namespace OAuthClient
{
    internal sealed class KeySlice
    {
        public readonly ByteCursor Data;

        public readonly int Length;

        public KeySlice(ByteCursor data, int length)
        {
            Data = data;
            Length = length;
        }
    }
}
