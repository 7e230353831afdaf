/*
 * ByteBuffer keeps bytes in a list and on Dispose runs __n49b7823b7d9a36bbae2fb7ef first, then
 * drops the list; ByteElement passes 12 to its dh base.
 */
using System;
using System.Security.Cryptography;
using MyPersistance.FW.BI;

internal sealed class ByteBuffer : ByteSource, System.IDisposable
{
    private System.Collections.Generic.List<byte> transformedBytes = new System.Collections.Generic.List<byte>();

    public ByteBuffer()
    {
    }

    public void Dispose()
    {
        this.__n49b7823b7d9a36bbae2fb7ef();

        this.transformedBytes = null;
    }
}

internal sealed class ByteElement : dh
{
    private byte GetNextUsedReference;

    public ByteElement() : base(12)
    {
    }
}
