/*
 * Exposes an enumerator as a forward-only IDataReader for consumers that only need Read,
 * FieldCount, GetFieldType, GetOrdinal and GetValue or GetValues. Each successful Read advances
 * the enumerator and increments a position counter. Values are produced on demand by the getter
 * delegate from the current item and a column index. Typed getters and most metadata members throw
 * NotSupportedException. Dispose disposes the enumerator, so the reader owns it once it is
 * constructed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

internal sealed class EnumerableDataReader<T> : IDataReader
{
    private readonly IEnumerator<T> _enumerator;
    private readonly Func<T, int, object> _getter;
    private readonly IReadOnlyList<Type> _types;
    /// <summary>
    /// Maps each column name to its index; GetOrdinal is the only reader.
    /// </summary>
    private readonly Dictionary<string, int> _dictFieldCount;
    /// <summary>
    /// Supplied separately, not derived from the names or the types, and it bounds GetValues.
    /// </summary>
    private readonly int _fieldCount;
    /// <summary>
    /// Counts successful Read calls: it is 0 before the first Read and 1 after it.
    /// </summary>
    private int _position;

    internal EnumerableDataReader(IEnumerator<T> enumerator, List<string> noms, int nbColonnes, IReadOnlyList<Type> types, Func<T, int, object> getter)
    {
        _enumerator = enumerator;
        _fieldCount = nbColonnes;
        _getter = getter;
        _types = types;
        SetPosition(0);
        // Each name maps to its first index, e.g. ["Id","Nom"] gives Id→0 and Nom→1. A duplicate
        // name makes ToDictionary throw ArgumentException.
        _dictFieldCount = noms.ToDictionary(p => p, noms.IndexOf);
    }

    public object this[string name]
    {
        get => throw new NotSupportedException();
    }

    public object this[int i]
    {
        get => throw new NotSupportedException();
    }

    public int Depth
    {
        get => throw new NotSupportedException();
    }

    public int FieldCount
    {
        get => _fieldCount;
    }

    public bool IsClosed
    {
        get => throw new NotSupportedException();
    }

    public int RecordsAffected
    {
        get => throw new NotSupportedException();
    }

    public void Close()
    {
        throw new NotSupportedException();
    }

    public void Dispose()
    {
        _enumerator.Dispose();
    }

    public bool GetBoolean(int i)
    {
        throw new NotSupportedException();
    }

    public byte GetByte(int i)
    {
        throw new NotSupportedException();
    }

    public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
    {
        throw new NotSupportedException();
    }

    public char GetChar(int i)
    {
        throw new NotSupportedException();
    }

    public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
    {
        throw new NotSupportedException();
    }

    public IDataReader GetData(int i)
    {
        throw new NotSupportedException();
    }

    public string GetDataTypeName(int i)
    {
        throw new NotSupportedException();
    }

    public DateTime GetDateTime(int i)
    {
        throw new NotSupportedException();
    }

    public decimal GetDecimal(int i)
    {
        throw new NotSupportedException();
    }

    public double GetDouble(int i)
    {
        throw new NotSupportedException();
    }

    public Type GetFieldType(int i)
    {
        return _types[i];
    }

    public float GetFloat(int i)
    {
        throw new NotSupportedException();
    }

    public Guid GetGuid(int i)
    {
        throw new NotSupportedException();
    }

    public short GetInt16(int i)
    {
        throw new NotSupportedException();
    }

    public int GetInt32(int i)
    {
        throw new NotSupportedException();
    }

    public long GetInt64(int i)
    {
        throw new NotSupportedException();
    }

    public string GetName(int i)
    {
        throw new NotSupportedException();
    }

    public int GetOrdinal(string name)
    {
        // An unknown name throws KeyNotFoundException.
        return _dictFieldCount[name];
    }

    public DataTable GetSchemaTable()
    {
        throw new NotSupportedException();
    }

    public string GetString(int i)
    {
        throw new NotSupportedException();
    }

    public object GetValue(int i)
    {
        // Reads Current, which only holds a row after Read has returned true.
        return _getter(_enumerator.Current, i);
    }

    public int GetValues(object[] values)
    {
        // Copies at most as many values as the array holds; with FieldCount 5 and an array of 3,
        // it fills 3 and returns 3.
        int intBoucle = Math.Min(FieldCount, values.Length);

        for (int i = 0; i < intBoucle; i++)
        {
            values[i] = _getter(_enumerator.Current, i);
        }

        return intBoucle;
    }

    public bool IsDBNull(int i)
    {
        throw new NotSupportedException();
    }

    public bool NextResult()
    {
        throw new NotSupportedException();
    }

    public bool Read()
    {
        // When MoveNext returns false, the position stays unchanged and false is returned.
        if (_enumerator.MoveNext())
        {
            var intOldPosition = GetPosition();
            SetPosition(intOldPosition + 1);
            return true;
        }

        return false;
    }

    public int GetPosition()
    {
        return _position;
    }

    private void SetPosition(int position)
    {
        _position = position;
    }
}
