/*
 * Encrypts and decrypts strings with Rijndael. Crypter passes a null salt to CrypterAvecSel, and
 * every method hands its arguments and a string key to DynamicInvoker, then casts the result.
 */
using System.Security.Cryptography;

namespace GalroVik.FW.Cryptage
{
    public static class MyRijndael
    {
        public static string Crypter(string input)
        {
            // Always uses a null salt; CrypterAvecSel is the only path that takes a salt, and it
            // is private.
            return CrypterAvecSel(input, null);
        }

        private static string CrypterAvecSel(string input, byte[] sel)
        {
            object[] arguments = new object[] { input, sel };
            return (string)DynamicInvoker.U().bzw(DynamicInvoker.aje(), "8p>B\"EcZ2'", arguments);
        }

        public static string DeCrypter(string input)
        {
            object[] arguments = new object[] { input };
            return (string)DynamicInvoker.U().bzw(DynamicInvoker.aje(), "X`nl0EcZ2!", arguments);
        }

        /// <summary>
        /// Builds the RijndaelManaged instance from the key through the same DynamicInvoker call.
        /// </summary>
        private static RijndaelManaged CreerRijndael(byte[] cle)
        {
            object[] arguments = new object[] { cle };
            return (RijndaelManaged)DynamicInvoker.U().bzw(DynamicInvoker.aje(), "%X3#;EcZ1l", arguments);
        }
    }
}
