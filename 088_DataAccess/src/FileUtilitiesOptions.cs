/*
 * Holds the protection flag and the two 32-byte key slots that FileWriter uses for levels 0 and 1.
 * Default is unprotected, with both keys null. A protected instance gets publicKey from
 * ProviderHelpers.GenerateRandomBytes, and privateKey from keyText via StringUtil.Me, or from
 * CryptoHashing.V when keyText is empty or its conversion fails.
 */
using System;
using System.Text;

namespace DataAccess
{
  internal partial class FileUtilitiesOptions : ITicket
  {
    public static FileUtilitiesOptions Default = new FileUtilitiesOptions(null, false);
    public readonly bool IsProtected;
    public readonly byte[] publicKey;
    public readonly byte[] privateKey;

    public FileUtilitiesOptions(string keyText, bool isProtected)
    {
      this.IsProtected = isProtected;
      if (!this.IsProtected)
      {
        this.publicKey = null;
        this.privateKey = null;
      }
      else
      {
        this.publicKey = ProviderHelpers.GenerateRandomBytes(32);
        byte[] buffer = null;
        if (!StringUtil.IsNullOrEmpty(keyText))
        {
          try
          {
            // A conversion failure is swallowed and leaves buffer null, sending the constructor to
            // the fallback branch.
            buffer = StringUtil.Me(keyText);
          }
          catch (Exception)
          {
          }
        }
        if (buffer == null)
        {
          byte[] passphrase = Encoding.ASCII.GetBytes("PASSPHRASE_PLACEHOLDER");
          byte[] bytes;
          try
          {
            bytes = CryptoHashing.V(StringUtil.sx(passphrase), "ENCRYPTED_KEY_PLACEHOLDER");
          }
          catch (Exception)
          {
            // If the fallback also throws, privateKey stays null even though IsProtected is true.
            bytes = null;
          }
          this.privateKey = bytes;
        }
        else if (buffer.Length == 32)
        {
          this.privateKey = buffer;
        }
        else
        {
          // Keys of other lengths are fitted to 32 bytes: a 20-byte buffer fills the first 20
          // bytes and leaves 12 zero bytes, while a 40-byte buffer keeps only its first 32.
          this.privateKey = new byte[32];
          Clock.CopyArray(buffer, 0, this.privateKey, 0, Math.Min(buffer.Length, 32));
        }
      }
    }

    /// <summary>
    /// Cancel does nothing.
    /// </summary>
    public void Cancel()
    {
    }
  }
}
