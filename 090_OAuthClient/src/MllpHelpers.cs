// The helpers MllpClient and MllpConnection call and no part of 090 holds, like 088's (088_DataAccess/src/MllpClient.Owner.cs's ByteBuffer
// names, StringUtil2's SubArray/ToHex/BytesEqual; FileByteSink is src/CipherSupport.cs's) and the table walk of MllpServer.
using System;
using System.Collections;
using System.IO;

namespace OAuthClient {
  // 088's ByteBuffer (DigestState in 088's MllpConnection): a growing byte buffer, its store the field data (declared in PgpUtilities.cs)
  internal sealed partial class ByteQueue {
    // 088's ByteBuffer.Reset
    public void Clear() { data = new byte[0]; }

    // 088's ByteBuffer.Length
    public int Count() { return data.Length; }

    // 088's ByteBuffer.AppendBytes
    public ByteQueue Append(byte[] value) { Append(value, 0, value.Length); return this; }

    // 088's ByteBuffer.ToArray
    public byte[] ToArray() { return (byte[])data.Clone(); }
  }

  internal abstract partial class DataStream {
    // 088's DataStream.Write (the whole buffer): ByteBufferStream's WriteAll
    public void Write(byte[] data) { WriteAll(data); }

    // 088's DataStream.Close: An, DataStream's close (a file stream released)
    public virtual void Close() { An(); }
  }

  internal static partial class StringUtil {
    // 088's StringUtil2.SubArray: count bytes from an offset
    internal static byte[] SubArray(byte[] data, int offset, int count) { return data.AsSpan(offset, count).ToArray(); }

    // 088's StringUtil2.ToHex
    internal static string ToHex(byte[] data) { return StringUtil2.byteArrayToHex(data); }

    // 088's StringUtil2.BytesEqual
    internal static bool BytesEqual(byte[] a, byte[] b) { return StringUtil2.Ef(a, b); }
  }

  internal partial class ConfigBase {
    // REST_EvdeFen.cs's name of ConfigBase.Q, the empty byte array
    internal static readonly byte[] EmptyBytes = ByteArrayHelper.EmptyBytes;
  }

  internal static partial class ArrayHelper {
    // 088's DictionaryUtil.keys: the keys of a table, walked
    internal static IEnumerator GetKeys(Hashtable table) { return new ArrayList(table.Keys).GetEnumerator(); }

    // 088's DictionaryUtil.get: a table's value of a key
    internal static object GetValue(Hashtable table, object key) { return table[key]; }
  }
}
