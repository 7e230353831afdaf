namespace OAuthClient {
    using System;
    using System.Data;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using MelmeTro;
    
    /// <summary>
    /// Shared helpers for the file operations. Errors are raised as MIRORELException with no operation
    /// name.
    /// </summary>
    internal sealed class FileOpsHelper {
        public static string GetErrorMessage(System.Exception a) {
            return a.Message;
        }
        
        public static string GetTimestamp() {
            // The timestamp uses the "s" format string.
            return DateParser.E().nQp("s");
        }
        
        public static void ThrowError(string a) {
            throw new MelmeTro.MIRORELException(((string)(null)), a);
        }
        
        /// <summary>
        /// An MIRORELException passes through unchanged so that its message is not wrapped a second
        /// time.
        /// </summary>
        public static void ThrowFileError(System.Exception a, string b) {
            if ((a) is MIRORELException) {
                throw ((MIRORELException)(a));
            }
            else {
                throw new MelmeTro.MIRORELException(((string)(null)), b);
            }
        }
        
        /// <summary>
        /// Converts the text to bytes and back with the same encoding, so characters that encoding
        /// cannot represent are replaced.
        /// </summary>
        public static string ReadTextFile(string a, string b) {
            return DecodeBytes(System.Text.Encoding.GetEncoding(b).GetBytes(a), b);
        }
        
        public static string DecodeBytes(byte[] a, string b) {
            return System.Text.Encoding.GetEncoding(b).GetString(a);
        }
    }
}
