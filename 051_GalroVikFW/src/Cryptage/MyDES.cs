/*
 * Encrypts and decrypts strings with a salt. Each method puts its arguments into an object array
 * and passes that array, together with a string key, to DynamicInvoker, then casts the result to
 * the expected type.
 */
using System;
using System.Security.Cryptography;

namespace GalroVik.FW.Cryptage
{
    public static partial class MyDES
    {
        private static readonly ByteLiteral<byte> _hashSalt = new ByteLiteral<byte>("_84%,`Pom<");

        static DES CreateDESCryptoProvider()
        {
            return (DES)DynamicInvoker.U().bzw(DynamicInvoker.aje(), "%sN,<EcZ2E", null);
        }

        public static string Crypter(string input, string sel)
        {
            object[] arguments = new object[] { input, sel };
            return (string)DynamicInvoker.U().bzw(DynamicInvoker.aje(), "l?@>mEcZ2,", arguments);
        }

        public static string DeCrypter(string input, string sel)
        {
            object[] arguments = new object[] { input, sel };
            return (string)DynamicInvoker.U().bzw(DynamicInvoker.aje(), "mWWbqEcZ1b", arguments);
        }

        /// <summary>
        /// Ordinal match, so culture plays no part. Example: "abc==" with suffix "==" gives "abc",
        /// and a string without the suffix comes back unchanged.
        /// </summary>
        private static string SupprimerSuffixe(this string chaine, string suffixe)
        {
            if (chaine.EndsWith(suffixe, StringComparison.Ordinal))
                return chaine.Substring(0, chaine.Length - suffixe.Length);
            return chaine;
        }
    }
}
