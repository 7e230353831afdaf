/*
 * Holds a CipherConfig with block, key and IV sizes; the empty constructor leaves every field at
 * its default.
 */
using System.Security.Cryptography;
using MyCipher.Database;
using MyIdentity.BI.License;
using MyIdentity.BI.Persistance;

internal sealed class KeyParameters
{
    private CipherConfig Config;

    private int blockSize;

    private int keySize;

    private int ivSize;

    public KeyParameters()
    {
    }
}
