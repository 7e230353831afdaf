/*
 * Static helpers shared by the file operations. They return exception messages and a timestamp
 * string, raise ConnectorException with a null code, and round-trip text through an encoding.
 */
using System;
using System.Resources;

namespace ODataProvider {
  internal sealed class FileOperationHelper {
    #region Internal Static Methods

    public static String GetExceptionMessage(Exception ex) {
      return ex.Message;
    }

    public static String GetCurrentTimestamp() {
      return DateTimeParts.i().Oae("s");
    }

    public static void ThrowFileError(String message) {
      throw new ConnectorException(null, message);
    }

    /// <summary>
    /// A ConnectorException is rethrown unchanged so that its message survives. Any other exception
    /// is replaced by one carrying the caller's message.
    /// </summary>
    public static void ThrowWrappedError(Exception ex, String message) {
      if (ex is ConnectorException) {
        throw (ConnectorException)ex;
      }
      throw new ConnectorException(null, message);
    }

    /// <summary>
    /// Encodes and decodes with the same encoding. With "utf-8", ordinary text comes back
    /// unchanged, while unpaired surrogate characters come back as the replacement character.
    /// </summary>
    public static String ReencodeText(String text, String encoding) {
      return DecodeBytes(System.Text.Encoding.GetEncoding(encoding).GetBytes(text), encoding);
    }

    public static String DecodeBytes(byte[] data, String encoding) {
      return System.Text.Encoding.GetEncoding(encoding).GetString(data);
    }

    #endregion
  }
}
