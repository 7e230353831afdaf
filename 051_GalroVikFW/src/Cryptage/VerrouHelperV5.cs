/*
 * Encrypts, converts and decrypts lock strings. Each method puts its single string argument into
 * an object array, passes it with a string key to DynamicInvoker, and casts the result back to
 * string.
 */
namespace GalroVik.FW.Cryptage
{
    public static class VerrouHelperV5
    {
        private static readonly System.Random _random = new System.Random();

        public static string CrypterVerrou(string chaine)
        {
            object[] arguments = new object[] { chaine };
            return (string)DynamicInvoker.U().bzw(DynamicInvoker.aje(), "/9c2YEcZ1o", arguments);
        }

        private static string ConvertirVerrou(string chaine)
        {
            object[] arguments = new object[] { chaine };
            return (string)DynamicInvoker.U().bzw(DynamicInvoker.aje(), "@!?^8EcZ2.", arguments);
        }

        public static string DecrypterVerrou(string chaine)
        {
            object[] arguments = new object[] { chaine };
            return (string)DynamicInvoker.U().bzw(DynamicInvoker.aje(), "-?jQSEcZ26", arguments);
        }
    } 
}
