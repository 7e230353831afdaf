/*
 * Shared helpers for the file operations: error text, timestamps, ProviderException creation and a
 * string encoding round trip.
 */
using System;
using System.Text;

namespace DataAccess {
    /*
     * helpers for the file operations
     */
    internal sealed class FileOperationUtilities
    {
        public static string GetErrorMessage(Exception error)
        {
            return error.Message;
        }

        public static string GetCurrentTimestamp()
        {
            return DateTimeValue.Now().Format("s");
        }

        public static void ThrowError(string message)
        {
            throw new ProviderException((string)null, message);
        }

        /// <summary>
        /// A ProviderException passes through unchanged; any other error is replaced by one that
        /// carries only the given message.
        /// </summary>
        public static void ThrowWrappedError(Exception error, string message)
        {
            if (error is ProviderException)
            {
                throw (ProviderException)error;
            }
            throw new ProviderException((string)null, message);
        }

        /// <summary>
        /// Encodes and decodes with the same encoding, so well-formed text comes back equal; with
        /// UTF-8, lone surrogates come back as replacement characters.
        /// </summary>
        public static string ConvertEncoding(string value, string encoding)
        {
            return DecodeBytes(Encoding.GetEncoding(encoding).GetBytes(value), encoding);
        }

        public static string DecodeBytes(byte[] bytes, string encoding)
        {
            return Encoding.GetEncoding(encoding).GetString(bytes);
        }
    }
}
