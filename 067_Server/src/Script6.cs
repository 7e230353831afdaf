/*
 * BufferedTransform wraps a ct, reads its size once and allocates three buffers of that length.
 * BlockTransform declares the block and final-block pair with a do-nothing Dispose.
 */
using System;
using System.Security.Cryptography;
using MyPersistance.FW.BI;
using MyPersistance.FW.BI.Modeles.Query.SqlClause;

internal sealed class BufferedTransform : ct
{
    private byte[] transformedBytes;

    private byte[] outputBlock;

    private byte[] workBlock;

    private int blockSize;

    private ct transform;

    private bool finished;

    public BufferedTransform(ct transform)
    {
        this.transform = transform;
        // All three arrays take this one length, so they match the wrapped transform's size at
        // construction.
        this.blockSize = transform.__n0776979517ff053edd5c38f5();
        this.transformedBytes = new byte[this.blockSize];
        this.outputBlock = new byte[this.blockSize];
        this.workBlock = new byte[this.blockSize];
    }
}

internal abstract class BlockTransform : System.IDisposable
{
    /// <summary>
    /// Returns an int, while the final-block call returns a new array for the closing input.
    /// </summary>
    public abstract int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);

    public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);

    protected BlockTransform()
    {
    }

    /// <summary>
    /// Virtual and empty, so subclasses holding resources override it.
    /// </summary>
    public virtual void Dispose()
    {
    }
}
