/*
 * Declares a descending power table, a single-use tag attribute carrying a byte, and
 * NativeHandleCipher, which opens a native algorithm handle and then a key context from a
 * CipherConfig and releases both on Dispose.
 */
using System;
using System.Security.Cryptography;

internal static class PowerTable
{
    /// <summary>
    /// Powers of 85 from 85^4 down to 85^0; for example 85^2 = 7225 and 85^4 = 52200625.
    /// </summary>
    private static readonly uint[] Powers85 = new uint[]
    {
        52200625u,
        614125u,
        7225u,
        85u,
        1u
    };
}

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
[cb]
internal sealed class TagAttribute : Attribute
{
    public readonly byte Level;

    /// <summary>
    /// AllowMultiple and Inherited are false, so each target carries at most one tag and subclasses
    /// do not inherit it.
    /// </summary>
    public TagAttribute(byte level)
    {
        this.Level = level;
    }
}

internal sealed partial class NativeHandleCipher : gg, System.IDisposable
{
    protected y.ip Handle;
    protected y.U ContextHandle;
    protected int BlockLength;
    private int bitsInProcess;

    private int blockSizeInBytes;

    private byte[] iv;

    private byte[] buffer;

    private bool Disposed;

    protected NativeHandleCipher(bool encrypting, CipherConfig config)
    {
        if (config == null)
        {
            throw new ArgumentNullException(StringTable.mi(-12189467));
        }

        // This one block size feeds BlockLength and both adz and aea setup calls, each also told
        // the direction.
        int blockSize = config.bjx().bhl();

        this.BlockLength = bjw(blockSize);
        this.adz(adz(blockSize, encrypting));
        this.aea(aea(blockSize, encrypting));
        // The algorithm handle must exist first, because the next call opens the key context on
        // it; y.bfw checks each native result.
        y.bfw(y.n(out this.Handle, StringTable.mi(-12187594), 0u));
        var keyValueBlob = __n93589a655949454ab82069fe(config, out string algorithmName);
        y.bfw(y.n(this.Handle, IntPtr.Zero, algorithmName, IntPtr.Zero, out this.ContextHandle, keyValueBlob, keyValueBlob.Length, 64u));
    }

    private static bool enabled = true;

    /// <summary>
    /// Each handle is nulled after release, so a repeat call skips it.
    /// </summary>
    public void Dispose()
    {
        if (this.Handle != null)
        {
            this.Handle.Dispose();
            this.Handle = null;
        }

        if (this.ContextHandle != null)
        {
            this.ContextHandle.Dispose();
            this.ContextHandle = null;
        }
    }
}
