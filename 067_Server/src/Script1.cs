/*
 * BufferedCipherStream keeps a ct cipher, an fq helper and a work buffer sized by the cipher; the
 * one-argument form supplies a new bl. Also declares a marker attribute, a reader position holder
 * and a long element.
 */
using System;
using System.Security.Cryptography;
using MyException.FW.Exceptions;
using MyPersistance.FW.BI;
using MyPersistance.FW.BI.Exceptions;
using MyPersistance.FW.BI.Modeles.Query.SqlClause;
using MyPersistance.FW.Exceptions;

internal sealed class BufferedCipherStream : dr
{
    private readonly fq helper;

    public BufferedCipherStream(ct cipher, fq helper)
    {
        yr = cipher;
        this.helper = helper;
        // Buffer length comes from the cipher once, here, and yp restarts at zero with it.
        yo = new byte[cipher.__n0776979517ff053edd5c38f5()];
        yp = 0;
    }

    public BufferedCipherStream(ct cipher) : this(cipher, new bl())
    {
    }
}

[InternalMarker]
internal sealed class InternalMarkerAttribute : Attribute
{
    public InternalMarkerAttribute()
    {
    }
}

internal sealed class ReaderState
{
    private int index;
    private bool completed;

    public ReaderState()
    {
    }
}

internal sealed class Int64Element : dh
{
    private long value;

    public Int64Element() : base(13)
    {
    }

    /// <summary>
    /// Chains to this(), so the base still receives 13 before the value is stored.
    /// </summary>
    public Int64Element(long value) : this()
    {
        this.value = value;
    }
}
