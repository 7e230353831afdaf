/*
 * Declares an abstract stream with data, position, seek and write operations, a per-type
 * empty-array cache, a ushort element and a marker attribute.
 */
using System;
using System.Security.Cryptography;
using MyPersistance.FW.BI;
using MyPersistance.FW.BI.Modeles.Query.SqlClause;

internal abstract partial class SeekableStream : System.IDisposable
{
    public abstract bool HasData();

    public abstract void SetPosition(long position);

    public abstract long SeekRelative(long offset, int origin);

    public abstract void WriteValue(long value);

    protected SeekableStream()
    {
    }

    /// <summary>
    /// Not virtual, so disposal always goes through __n302d56a50da27d34f6d46a7f.
    /// </summary>
    public void Dispose()
    {
        this.__n302d56a50da27d34f6d46a7f();
    }
}

/// <summary>
/// Cache for storing empty arrays
/// </summary>
/// <typeparam name="T0">The element type</typeparam>
internal static class EmptyArray<T0>
{
    /// <summary>
    /// Each closed T0 gets its own static field, so one zero-length array per element type is
    /// shared.
    /// </summary>
    public static readonly T0[] Empty = new T0[0];
}

internal sealed class UInt16Element : dh
{
    private ushort value;

    /// <summary>
    /// Passes 16 to dh.
    /// </summary>
    public UInt16Element() : base(16)
    {
    }
}

[cb]
internal sealed class NoteAttribute : System.Attribute
{
    public NoteAttribute()
    {

    }
}
