namespace DataAccess
{
    internal sealed partial class OpenPgpUtil
    {
        public static void CopyBlock(byte[] source, int sourceOffset, byte[] destination, int destinationOffset, int length)
        {
            DictionaryUtil.C(source, sourceOffset, destination, destinationOffset, length);
        }
    }
}
