/*
 * Provides list, stack, sorted-map, text, stream and character-table helpers for the rest of the
 * library. ItemList wraps a List<T> and exposes it through both generic and non-generic list
 * interfaces, and ItemEnumerator2 walks it through its indexer. StringHelper and TextBuilder
 * split, slice and convert text, and they turn text into bytes with the runtime default encoding
 * from Encoding.GetEncoding(0). AsciiConstants' static constructor depends on that conversion.
 * DataStream wraps a System.IO.Stream, its subclasses back it with memory, a byte array or a file,
 * and the two adapters expose a DataStream again as a read-only or write-only Stream.
 * EncodingTables fills paged lookup tables in which a per-high-byte offset array selects a
 * 256-slot block.
 */
using System;
using System.Text;
using System.Collections.Generic;
namespace SqlFunctions{
public partial class ItemList<T> : System.Collections.Generic.IEnumerable<T>, System.Collections.IEnumerable, System.Collections.Generic.ICollection<T>, System.Collections.Generic.IList<T>, System.Collections.IList, System.Collections.ICollection, System.ICloneable{
    /// <summary>
    /// Backing storage. SetList and the implicit conversion from List&lt;T&gt; install the caller's
    /// list itself rather than a copy, so changes made through either object show in both.
    /// </summary>
    private System.Collections.Generic.List<T> items;
    public ItemList()
    {this.items = new System.Collections.Generic.List<T>();}
    public ItemList(int capacity)
    {this.items = new System.Collections.Generic.List<T>(capacity);}
    public ItemList(System.Collections.Generic.IEnumerable<T> collection)
    {this.items = new System.Collections.Generic.List<T>(collection);}
    /// <summary>
    /// A null list converts to a null ItemList. Any other list is wrapped by reference through
    /// SetList and is not copied.
    /// </summary>
    public static implicit operator ItemList<T>(System.Collections.Generic.List<T> list)
    {if (list == null){return null;}ItemList<T> t = new ItemList<T>();t.SetList(list);return t;}
    /// <summary>
    /// Hands out the backing list itself, so changes made to the result also change this ItemList.
    /// </summary>
    public static implicit operator System.Collections.Generic.List<T>(ItemList<T> list)
    {return list.GetList();}
    public void SetCapacity(int capacity)
    {this.items.Capacity = capacity;}
    public virtual void Add(T item)
    {this.items.Add(item);}
    public void InsertAt(int index, T item)
    {this.items.Insert(index, item);}
    public void AddRange(System.Collections.Generic.ICollection<T> collection)
    {this.items.AddRange(collection);}
    public T GetAt(int index)
    {return this[index];}
    public void SetAt(int index, T item)
    {this[index] = item;}
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {return CreateEnumerator();}
    System.Collections.Generic.IEnumerator<T> System.Collections.Generic.IEnumerable<T>.GetEnumerator()
    {return CreateEnumerator();}
    /// <summary>
    /// Both GetEnumerator implementations come here, and each call makes a fresh enumerator that
    /// starts before the first element.
    /// </summary>
    public ItemEnumerator2<T> CreateEnumerator()
    {return new ItemEnumerator2<T>(this);}
    /// <summary>
    /// Replaces the storage outright. Enumerators already handed out read through this object's
    /// indexer and ItemCount, so they see the new list from their next MoveNext.
    /// </summary>
    public void SetList(System.Collections.Generic.List<T> list)
    {this.items = list;}
    public System.Collections.Generic.List<T> GetList()
    {return this.items;}
    public T this[int index]
    {
        get
        {
            return this.items[index];
        }
        set
        {
            this.items[index] = value;
        }
    }
    public int ItemCount()
    {return this.items.Count;}
    public T[] ToArray()
    {return this.ToTypedArray(typeof(T));}
    /// <summary>
    /// Copies the elements in index order into a new array whose length is ItemCount. An empty list
    /// gives a zero-length array.
    /// </summary>
    public T[] ToTypedArray(Type type)
    {
        T[] result = new T[this.ItemCount()];
        for (int i = 0;i < this.ItemCount(); i++){
            result[i] = this.GetAt(i);
        }
        return result;
    }
    public bool Contains(T item)
    {return this.items.Contains(item);}
    public virtual void Clear()
    {this.items.Clear();}
    public int IndexOf(T item)
    {return this.items.IndexOf(item);}
    public int Count
    {get {
        return this.ItemCount();
    }}
    public void RemoveAt(int index)
    {this.items.RemoveAt(index);}
    public void CopyTo(T[] array, int arrayIndex)
    {this.items.CopyTo(array, arrayIndex);}
    /// <summary>
    /// The non-generic IList and ICollection members forward to the backing List&lt;T&gt; cast to
    /// the interface. Value type checks therefore follow List&lt;T&gt;: for example, adding an
    /// object that is not a T throws ArgumentException.
    /// </summary>
    bool System.Collections.IList.IsReadOnly
        {get {
            return ((System.Collections.IList)this.items).IsReadOnly;
        }}
    bool System.Collections.IList.IsFixedSize
        {get {
            return ((System.Collections.IList)this.items).IsFixedSize;
        }}
    object System.Collections.IList.this[int index]
        {get {
            return ((System.Collections.IList)this.items)[index];
        }
        set {
            ((System.Collections.IList)this.items)[index] = value;
        }}
    void System.Collections.IList.Remove(Object value)
    {((System.Collections.IList)this.items).Remove(value);}
    void System.Collections.IList.Insert(int index, Object value)
    {((System.Collections.IList)this.items).Insert(index, value);}
    int System.Collections.IList.IndexOf(Object value)
    {return ((System.Collections.IList)this.items).IndexOf(value);}
    bool System.Collections.IList.Contains(Object value)
    {return ((System.Collections.IList)this.items).Contains(value);}
    /// <summary>
    /// Returns the index at which List&lt;T&gt; placed the value, which is the old count.
    /// </summary>
    int System.Collections.IList.Add(Object value)
    {return ((System.Collections.IList)this.items).Add(value);}
    void System.Collections.ICollection.CopyTo(System.Array array, int index)
    {((System.Collections.ICollection)this.items).CopyTo(array, index);}
    bool System.Collections.ICollection.IsSynchronized
        {get {
            return ((System.Collections.ICollection)this.items).IsSynchronized;
        }}
    object System.Collections.ICollection.SyncRoot
        {get {
            return ((System.Collections.ICollection)this.items).SyncRoot;
        }}
    bool System.Collections.Generic.ICollection<T>.IsReadOnly
        {get {
            return ((System.Collections.Generic.ICollection<T>)this.items).IsReadOnly;
        }}
    public void Insert(int index, T item)
    {this.items.Insert(index, item);}
    public bool Remove(T item)
    {return this.items.Remove(item);}
    public void RemoveAtPosition(int index)
    {this.items.RemoveAt(index);}
    /// <summary>
    /// Uses List&lt;T&gt;.Sort, which is not a stable sort, so elements the comparison calls equal
    /// may change order.
    /// </summary>
    public void SortBy(System.Comparison<T> comparison)
    {this.items.Sort(comparison);}
    /// <summary>
    /// Builds a new list pre-sized to the current count. An element that implements ICloneable is
    /// replaced by its Clone() result cast back to T, and every other element, null included, is
    /// added as the same reference. Cloning therefore goes one level deep and only for ICloneable
    /// elements.
    /// </summary>
    public object Clone(){
        ItemList<T> t = new ItemList<T>(this.ItemCount());
        for (int i = 0;i < this.ItemCount(); i++){
            T o = this.GetAt(i);
            if (o is ICloneable) {
                t.Add((T)(((ICloneable)o).Clone()));
            } else {
                t.Add(o);
            }
        }
        return t;
    }
}
}

namespace SqlFunctions{
/// <summary>
/// Reads the list by index on every MoveNext instead of holding a List&lt;T&gt; enumerator. Adding
/// or removing items during a loop does not throw; the walk simply follows the current count.
/// </summary>
public class ItemEnumerator2<T> : System.Collections.Generic.IEnumerator<T>, System.Collections.IEnumerator, IDisposable
{
    private ItemList<T> list;
    /// <summary>
    /// -1 means before the first element. Current is default(T) until the first successful
    /// MoveNext.
    /// </summary>
    private int position;
    private T current;
    public ItemEnumerator2(ItemList<T> list)
    {this.list = list;this.position = -1;this.current = default(T);}
    /// <summary>
    /// Pre-increments and then compares with the live count. With 2 items, successive calls land on
    /// positions 0 and 1 and return true, then reach 2 &gt;= 2 and return false, and Current keeps
    /// the last element read.
    /// </summary>
    public bool MoveNext()
    {if (++this.position >= this.list.ItemCount()){return false;}this.current = this.list[this.position];return true;}
    /// <summary>
    /// Moves only the position. Current keeps its old value until the next successful MoveNext.
    /// </summary>
    public void Reset()
    {this.position = -1;}
    void IDisposable.Dispose()
    {}
    public T Current
    {get {
        return this.current;
    }}
    object System.Collections.IEnumerator.Current
    {get {
        return this.Current;
    }}
}
}

namespace SqlFunctions{
using System;
using System.Collections;
using System.IO;
using System.Text;
/// <summary>
/// A last-in-first-out stack on an ArrayList. Push and Pop keep count equal to the list's length.
/// Pop and Peek on an empty stack index -1, which makes ArrayList throw
/// ArgumentOutOfRangeException.
/// </summary>
internal sealed class ObjectStack
{
    public void Push(Object item)
    {this.items.Add(item);this.count++;}
    public Object Pop()
    {Object t = this.items[this.count - 1];this.items.RemoveAt(this.count - 1);this.count--;return t;}
    public int GetCount()
    {return this.count;}
    public Object Peek()
    {return this.items[this.count - 1];}
    /// <summary>
    /// Indexes from the bottom, so index 0 is the item pushed first, not the top. ElementAt behaves
    /// the same way.
    /// </summary>
    public Object GetAt(int index)
    {return this.items[index];}
    public void SetAt(Object item, int index)
    {this.items[index] = item;}
    public Object ElementAt(int index)
    {return this.items[index];}
    private ArrayList items = new System.Collections.ArrayList();
    private int count;
}
}

namespace SqlFunctions{using System;
using System.Collections;
using System.IO;
using System.Text;
/// <summary>
/// A stack stored in an untyped ArrayList whose entries are cast back to T on read. Pop and Peek
/// read index count - 1, so an empty stack throws ArgumentOutOfRangeException.
/// </summary>
public class TypedStack<T>
{
    private ArrayList items;
    private int count;
    public void Push(T item)
    {items.Add(item);this.count++;}
    /// <summary>
    /// For example, after Push(1) and Push(2) the count is 2, so this reads index 1, removes it,
    /// and returns 2 with the count back at 1.
    /// </summary>
    public T Pop()
    {T t = (T)items[this.count - 1];items.RemoveAt(this.count - 1);this.count--;return t;}
    public int GetCount()
    {return this.count;}
    public T Peek()
    {return (T)items[this.count - 1];}
    public T GetAt(int index)
    {return (T)items[index];}
    /// <summary>
    /// Resets both the list and count so that Pop and Peek keep using the right index afterwards.
    /// </summary>
    public void Clear()
    {items.Clear();this.count = 0;}
    public bool IsEmpty()
    {return items.Count == 0;}
    public TypedStack()
    {items = new ArrayList();}
}
}

namespace SqlFunctions {
using System;
using System.Collections;
using System.IO;
using System.Text;
/// <summary>
/// A SortedDictionary whose keys iterate in the order of the comparer, or the default comparer when
/// none is given.
/// </summary>
internal class SortedStore<TKey, TValue> : System.Collections.Generic.SortedDictionary<TKey, TValue>
{
public SortedStore() : base()
{}
public SortedStore(System.Collections.Generic.IComparer<TKey> comparer) : base(comparer)
{}
/// <summary>
/// Removing first makes this work whether or not the key exists, because Add alone would throw
/// ArgumentException on a duplicate key.
/// </summary>
public void AddOrReplace(TKey key, TValue value)
{base.Remove(key);base.Add(key, value);}
/// <summary>
/// A missing key throws KeyNotFoundException through the dictionary indexer.
/// </summary>
public TValue GetValue(TKey key)
{return this[key];}
public int CountKeys()
{return this.Keys.Count;}
}
}

namespace SqlFunctions {
using System;
using System.Collections;
using System.IO;
using System.Text;
/// <summary>
/// Adds nothing to SortedStore apart from its constructors.
/// </summary>
internal class FunctionTable<TKey, TValue> : SqlFunctions.SortedStore<TKey, TValue>
{
public FunctionTable() : base()
{}
public FunctionTable(System.Collections.Generic.IComparer<TKey> comparer) : base(comparer)
{}
}
}

namespace SqlFunctions
{
using System;
using System.Collections;
using System.IO;
using System.Text;
   /// <summary>
   /// The string and byte constants are public static fields that are not readonly. Field
   /// initializers run before the static constructor body, so the constructor can build CrLf from
   /// CarriageReturn and LineFeed.
   /// </summary>
   internal class AsciiConstants
   {
      public static byte[] EmptyBytes = new Byte[0];
      public static char[] EmptyChars = new char[0];
      public static string EmptyString = "";
      public static string CarriageReturn = "\r";
      public static string LineFeed = "\n";
      public static string Colon = ":";
      public static string CrLf;
      public static byte[] CrByte;
      public static byte[] LfByte;
      public static byte[] SpaceByte;
      public static byte[] TabByte;
      public static byte[] CrLfBytes;
      public static byte[] DoubleCrLfBytes;
      public static string Backslash;
      public static string NewLine;
      public static byte[] NewLineBytes;
      public static string GetNewLine()
      {return System.Environment.NewLine;}
      static AsciiConstants()
      {
         CrLf = CarriageReturn + LineFeed;
         CrByte = new byte[]{13};
         LfByte = new byte[]{10};
         SpaceByte = new byte[]{32};
         TabByte = new byte[]{9};
         CrLfBytes = new byte[]{13, 10};
         DoubleCrLfBytes = new byte[]{13, 10, 13, 10};
         Backslash = "\\";
         // Takes the runtime's newline string at type initialization, for example "\r\n" on
         // Windows and "\n" on Unix-like systems.
         NewLine = GetNewLine();
         // Encoded with StringHelper's default encoding, so these bytes follow the runtime default
         // rather than being fixed.
         NewLineBytes = StringHelper.GetDefaultBytes(NewLine);
      }
   }
}

namespace SqlFunctions
{
using System;
using System.Collections;
using System.IO;
using System.Text;
   internal partial class StringHelper : SqlFunctions.AsciiConstants
   {
      internal static string Utf8EncodingName = "UTF-8";
      internal static string EmptyEncodingName = EmptyString;
      internal static string AsciiEncodingName = "US-ASCII";
      internal static string Latin1EncodingName = "ISO-8859-1";
      internal static string Iso2022JpEncodingName = "ISO-2022-JP";
      internal static string ShiftJisEncodingName = "SJIS";
      internal static string DefaultEncodingName = EmptyEncodingName;
      internal static string FallbackEncodingName = AsciiEncodingName;
      /// <summary>
      /// The PEM certificate boundary lines as ISO-8859-1 bytes, computed once when the type is
      /// initialized.
      /// </summary>
      internal static byte[] BeginCertificateBytes = GetLatin1Bytes("-----BEGIN CERTIFICATE-----");
      internal static byte[] EndCertificateBytes = GetLatin1Bytes("-----END CERTIFICATE-----");
      public static string NullToEmpty(string value)
      {
         if (value == null)
         {
            return SqlFunctions.AsciiConstants.EmptyString;
         }
         return value;
      }
      /// <summary>
      /// Walks the text one character at a time. When a character matches any separator, the
      /// pending piece from start up to that position is optionally trimmed, added if it is
      /// non-empty or keepEmpty is set, and the next piece starts after the separator. Null or
      /// empty text returns an empty array. For example, Split("a, ,b", ",", true) gives "a" and
      /// "b": the " " piece trims to nothing and is dropped. With keepEmpty set the result is "a",
      /// "", "b".
      /// </summary>
      public static string[] Split(string text, string separators, bool trim, bool keepEmpty)
      {
         if ((text == null) || (text.Length == 0))
         {
            return new string[0];
         }
         char[] chars = text.ToCharArray();
         char[] separatorChars = separators.ToCharArray();
         ObjectList parts = new ObjectList();
         int start = 0;
         for (int pos = 0; pos < chars.Length; pos++)
         {
            for (int sep = 0; sep < separatorChars.Length; sep++)
            {
               if (chars[pos] == separatorChars[sep])
               {
                  int begin = start;
                  int end = pos;
                  if (trim)
                  {
                     // Moves begin forward past leading whitespace, and the next loop moves end
                     // back past trailing whitespace. Both stop once begin meets end, so a piece
                     // that is all whitespace collapses to empty.
                     for (; begin < end; begin++)
                     {
                        if (!char.IsWhiteSpace(chars[begin]))
                        {
                           break;
                        }
                     }
                     for (; begin < end; end--)
                     {
                        if (!char.IsWhiteSpace(chars[(end - 1)]))
                        {
                           break;
                        }
                     }
                  }
                  if ((begin != end) | keepEmpty)
                  {
                     parts.Add(SubstringRange(text, begin, end));
                  }
                  start = pos + 1;
                  // Stops testing other separators once one matches, so each character ends at
                  // most one piece.
                  break;
               }
            }
         }
         // The text after the last separator is added untrimmed and only when it is non-empty.
         // "a," therefore yields just "a", even when keepEmpty is set.
         if (start < text.Length)
         {
            parts.Add(SubstringFrom(text, start));
         }
         return ((string[])parts.ToArray(typeof(string)));
      }
      public static string[] Split(string text, string separators, bool trim)
      {
         return Split(text, separators, trim, false);
      }
      public static string[] Split(string text, string separators)
      {
         return Split(text, separators, false);
      }
      /// <summary>
      /// End is exclusive: the result has end - start characters taken from the builder.
      /// </summary>
      public static string GetSegment(SqlFunctions.TextBuilder builder, int start, int end)
      {
         return builder.Substring(start, end - start);
      }
      public static string GetSegmentFrom(SqlFunctions.TextBuilder builder, int start)
      {
         return GetSegment(builder, start, builder.GetLength());
      }

      public static string SubstringFrom(string text, int start)
      {
         return text.Substring(start);
      }
      /// <summary>
      /// End is exclusive. For example, ("hello", 1, 3) gives "el".
      /// </summary>
      public static string SubstringRange(string text, int start, int end)
      {
         return text.Substring(start, end - start);
      }

      public static bool EqualsIgnoreCase(string first, string second)
      {
         return CompareIgnoreCase(first, second) == 0;
      }
      /// <summary>
      /// Ordinal and case-insensitive, with no culture rules. String.Compare orders null before
      /// every string and treats two nulls as equal.
      /// </summary>
      public static int CompareIgnoreCase(string first, string second)
      {
         return String.Compare(first, second, StringComparison.OrdinalIgnoreCase);
      }
      /// <summary>
      /// Code page 0 asks the runtime for its default encoding, so the bytes produced through this
      /// method can differ between machines and runtimes.
      /// </summary>
      internal static System.Text.Encoding GetDefaultEncoding()
      {
         return System.Text.Encoding.GetEncoding(0);
      }
      /// <summary>
      /// A null or empty name falls back to the default encoding. A name the runtime does not
      /// recognize makes Encoding.GetEncoding throw ArgumentException.
      /// </summary>
      internal static byte[] GetBytesWithEncoding(string text, string encodingName)
      {
         if ((encodingName == null) || (encodingName.Length == 0))
         {
            return GetDefaultBytes(text);
         }
         return System.Text.Encoding.GetEncoding(encodingName).GetBytes(text);
      }
      internal static byte[] GetDefaultBytes(string text)
      {
         return (GetDefaultEncoding().GetBytes(text));
      }
      internal static byte[] GetLatin1Bytes(string text)
      {
         return GetBytesWithEncoding(text, Latin1EncodingName);
      }
   }
}

namespace SqlFunctions
{
using System;
using System.Collections;
using System.IO;
using System.Text;
   /// <summary>
   /// Presents a DataStream as a read-only, non-seekable Stream. Inner must be assigned before use.
   /// Close and Dispose close the inner stream once and then drop the reference, so later calls to
   /// either do nothing more.
   /// </summary>
   internal class ReadOnlyStreamAdapter : System.IO.Stream
   {
      internal DataStream Inner;
      public override bool CanRead
      {
         get
         {
            return true;
         }
      }

      public override bool CanSeek
      {
         get
         {
            return false;
         }
      }

      public override bool CanWrite
      {
         get
         {
            return false;
         }
      }

      public override long Length
      {
         get
         {
            throw new System.NotSupportedException("Length property not supported.");
         }
      }

      public override long Position
      {
         get
         {
            throw new System.NotSupportedException("Position property not supported.");
         }
         set
         {
            throw new System.NotSupportedException("Length property not supported.");
         }
      }

      public override void Close()
      {
         if (Inner != null)
         {
            Inner.CloseStream();
            Inner = null;
         }
      }


      protected override void Dispose(bool disposing)
      {
         if (Inner != null)
         {
            Inner.CloseStream();
            Inner = null;
         }
         base.Dispose(disposing);
      }


      public override void Flush()
      {
         Inner.FlushStream();
      }

      /// <summary>
      /// ReadInto reports end of stream as -1, and this turns it back into 0, which is what Stream
      /// callers expect.
      /// </summary>
      public override int Read(byte[] buffer, int offset, int count)
      {
         int read = Inner.ReadInto(buffer, offset, count);
         if (read == -1)
         {
            return 0;
         }
         return read;
      }

      /// <summary>
      /// Passes Stream.ReadByte's -1 at end of stream through unchanged.
      /// </summary>
      public override int ReadByte()
      {
         return Inner.ReadSingleByte();
      }

      public override long Seek(long offset, System.IO.SeekOrigin origin)
      {
         throw new System.NotSupportedException("Seeking not supported.");
      }

      public override void SetLength(long value)
      {
         throw new System.NotSupportedException("SetLength not supported.");
      }

      public override void Write(byte[] buffer, int offset, int count)
      {
         throw new System.NotSupportedException("Write not supported.");
      }

      public override void WriteByte(byte value)
      {
         throw new System.NotSupportedException("Write not supported.");
      }
   }
}

namespace SqlFunctions
{
using System;
using System.Collections;
using System.IO;
using System.Text;
   /// <summary>
   /// Presents a DataStream as a write-only, non-seekable Stream. Inner must be assigned before
   /// use, and it is closed once and then cleared, just as in the read adapter.
   /// </summary>
   internal class WriteOnlyStreamAdapter : System.IO.Stream
   {
      internal DataStream Inner;
      public override bool CanRead
      {
         get
         {
            return false;
         }
      }

      public override bool CanSeek
      {
         get
         {
            return false;
         }
      }

      public override bool CanWrite
      {
         get
         {
            return true;
         }
      }

      public override long Length
      {
         get
         {
            throw new System.NotSupportedException("Length property not supported.");
         }
      }

      public override long Position
      {
         get
         {
            throw new System.NotSupportedException("Position property not supported.");
         }
         set
         {
            throw new System.NotSupportedException("Length property not supported.");
         }
      }

      public override void Close()
      {
         if (Inner != null)
         {
            Inner.CloseStream();
            Inner = null;
         }
      }


      protected override void Dispose(bool disposing)
      {
         if (Inner != null)
         {
            Inner.CloseStream();
            Inner = null;
         }
         base.Dispose(disposing);
      }


      public override void Flush()
      {
         Inner.FlushStream();
      }


      public override int Read(byte[] buffer, int offset, int count)
      {
         throw new System.NotSupportedException("Reading not supported.");
      }

      public override int ReadByte()
      {
         throw new System.NotSupportedException("Reading not supported.");
      }

      public override long Seek(long offset, System.IO.SeekOrigin origin)
      {
         throw new System.NotSupportedException("Seeking not supported.");
      }

      public override void SetLength(long value)
      {
         throw new System.NotSupportedException("SetLength not supported.");
      }

      public override void Write(byte[] buffer, int offset, int count)
      {
         Inner.WriteRange(buffer, offset, count);
      }

      /// <summary>
      /// DataStream.Write(int) casts back to byte, so the value arrives as it was given.
      /// </summary>
      public override void WriteByte(byte value)
      {
         Inner.Write((int)value);
      }
   }
}

namespace SqlFunctions
{
using System;
using System.Collections;
using System.IO;
using System.Text;
   [System.Reflection.DefaultMember("Item")]
   public partial class TextBuilder
   {
      /// <summary>
      /// All text lives in this StringBuilder. Most mutators return this so that calls can be
      /// chained, and byte input and output go through StringHelper's default encoding.
      /// </summary>
      private System.Text.StringBuilder builder;
      [System.Runtime.CompilerServices.SpecialName]
      public int GetLength()
      {
         return this.builder.Length;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public void SetLength(int length)
      {
         this.builder.Length = length;
      }
      [System.Runtime.CompilerServices.SpecialName]
      public char CharIndexer(int index)
      {
         return this.builder[index];
      }
      public TextBuilder(string text)
         : this()
      {
         this.Append(text);
      }
      public TextBuilder()
      {
         this.builder = new System.Text.StringBuilder();
      }
      public TextBuilder(int capacity)
      {
         this.builder = new System.Text.StringBuilder(capacity);
      }
      public void Truncate(int length)
      {
         this.SetLength(length);
      }
      /// <summary>
      /// Appends the number's decimal text, so 65 appends "65" and not 'A'.
      /// </summary>
      public virtual TextBuilder Append(byte value)
      {
         this.builder.Append(value);
         return this;
      }
      /// <summary>
      /// Uses value.ToString(), so a null argument throws NullReferenceException.
      /// </summary>
      public virtual TextBuilder Append(object value)
      {
         return this.Append(value.ToString());
      }
      public virtual TextBuilder Append(TextBuilder value)
      {
         return this.Append(value.ToString());
      }
      public virtual TextBuilder Append(byte[] value)
      {
         return this.AppendSegment(value, 0, value.Length);
      }
      /// <summary>
      /// Decodes count bytes starting at offset with the default encoding and appends the resulting
      /// characters.
      /// </summary>
      public virtual TextBuilder AppendSegment(byte[] value, int offset, int count)
      {
         this.builder.Append(StringHelper.GetDefaultEncoding().GetChars(value, offset, count));
         return this;
      }
      /// <summary>
      /// End is exclusive. For example, ("abcdef", 1, 4) appends "bcd".
      /// </summary>
      public virtual TextBuilder AppendSegment(string value, int start, int end)
      {
         this.builder.Append(value, start, end - start);
         return this;
      }
      public virtual TextBuilder Append(string value)
      {
         this.builder.Append(value);
         return this;
      }
      public virtual TextBuilder Append(char value)
      {
         this.builder.Append(value);
         return this;
      }
      public virtual TextBuilder Insert(int index, string value)
      {
         this.builder.Insert(index, value);
         return this;
      }
      public virtual TextBuilder Insert(int index, char value)
      {
         this.builder.Insert(index, value);
         return this;
      }
      /// <summary>
      /// End is exclusive, so end - start characters are removed starting at start.
      /// </summary>
      public virtual TextBuilder RemoveRange(int start, int end)
      {
         this.builder.Remove(start, end - start);
         return this;
      }
      public virtual TextBuilder AppendSegment(char[] value, int offset, int count)
      {
         this.builder.Append(value, offset, count);
         return this;
      }
      public char CharAt(int index)
      {
         return this.builder[index];
      }
      public virtual byte[] ToBytes()
      {
         return StringHelper.GetDefaultBytes(this.ToString());
      }
      public override string ToString()
      {
         return this.builder.ToString();
      }
      /// <summary>
      /// Returns a new builder and leaves this one unchanged. It reverses UTF-16 code units one by
      /// one.
      /// </summary>
      public TextBuilder Reverse()
      {
         char[] chars = this.builder.ToString().ToCharArray();
         System.Array.Reverse(chars);
         return new TextBuilder(new System.String(chars));
      }
      /// <summary>
      /// Takes a start and a length, unlike GetSegment and AppendSegment, which take an end index.
      /// </summary>
      public string Substring(int start, int length)
      {
         return this.builder.ToString(start, length);
      }
      /// <summary>
      /// Each call builds the whole string and then uses string.IndexOf(string), which compares
      /// with the current culture. The two methods below do the same.
      /// </summary>
      public int IndexOf2(string value)
      {
         return this.builder.ToString().IndexOf(value);
      }
      public int LastIndexOf2(string value)
      {
         return this.builder.ToString().LastIndexOf(value);
      }
      public int IndexOfFrom(string value, int start)
      {
         return this.builder.ToString().IndexOf(value, start);
      }
   }
}

namespace SqlFunctions
{
using System;
using System.Collections;
using System.IO;
using System.Text;
   public partial class DataStream
   {
      /// <summary>
      /// The wrapped stream. Subclass constructors assign it, and the implicit conversion to Stream
      /// returns it.
      /// </summary>
      protected internal System.IO.Stream InnerStream;
      internal static byte[] ScratchBuffer;
      internal DataStream(System.IO.Stream stream)
      {
         InnerStream = stream;
      }
      /// <summary>
      /// A growable MemoryStream, so ToArray2 can later return everything written to it.
      /// </summary>
      internal DataStream()
         : this(new System.IO.MemoryStream())
      {
         ;
      }
      public static implicit operator System.IO.Stream(DataStream stream)
      {
         if (stream == null)
         {
            return null;
         }
         return stream.InnerStream;
      }
      /// <summary>
      /// Each conversion creates a new wrapper, so converting one Stream twice gives two DataStream
      /// objects that share that stream.
      /// </summary>
      public static implicit operator DataStream(System.IO.Stream stream)
      {
         if (stream != null)
         {
            return new DataStream(stream);
         }
         return null;
      }
      public virtual bool IsSeekable()
      {
         return InnerStream.CanSeek;
      }
      public virtual int GetRemaining()
      {
         // Subtraction binds tighter than &, so this is (Length - Position) masked to its low 28
         // bits. For example, Length 100 and Position 40 give 60. The stream must support Length
         // and Position, which non-seekable streams reject with NotSupportedException.
         return (int)(InnerStream.Length - InnerStream.Position & 268435455L);
      }
      public virtual long SeekRelative(long offset)
      {
         // Returns the distance actually moved, computed as the new position minus the old one,
         // rather than the requested offset.
         long before = InnerStream.Position;
         return InnerStream.Seek(offset, System.IO.SeekOrigin.Current) - before;
      }
      public virtual int ReadSingleByte()
      {
         int value = InnerStream.ReadByte();
         return value;
      }
      /// <summary>
      /// Asks for the whole buffer from index 0. The result can be fewer bytes than that, or -1 at
      /// end of stream.
      /// </summary>
      public virtual int ReadBuffer(byte[] buffer)
      {
         int read = ReadInto(buffer, 0, buffer.Length);
         return read;
      }
      public virtual int ReadInto(byte[] buffer, int offset, int count)
      {
         // Stream.Read returns 0 at end of stream, and a request with count 0 also returns 0. Both
         // cases become -1 here.
         int read = InnerStream.Read(buffer, offset, count);
         if (read != 0)
         {
            return read;
         }
         return -1;
      }
      /// <summary>
      /// Writes the text's bytes in the default encoding.
      /// </summary>
      public virtual void Write(string text)
      {
         this.Write(StringHelper.GetDefaultBytes(text));
      }
      /// <summary>
      /// This overload and the long and char overloads below keep only the low 8 bits. For example,
      /// 0x141 writes 0x41, and any char above U+00FF loses its high byte.
      /// </summary>
      public virtual void Write(int value)
      {
         InnerStream.WriteByte((byte)value);
      }
      public virtual void Write(long value)
      {
         InnerStream.WriteByte((byte)value);
      }
      public virtual void Write(char value)
      {
         InnerStream.WriteByte((byte)value);
      }
      public virtual void WriteRange(byte[] buffer, int offset, int count)
      {
         InnerStream.Write(buffer, offset, count);
      }
      public virtual void Write(byte[] buffer)
      {
         WriteRange(buffer, 0, buffer.Length);
      }
      /// <summary>
      /// Only a MemoryStream-backed instance yields bytes, and every other kind returns null.
      /// MemoryStream.ToArray copies the whole content regardless of the current position.
      /// </summary>
      public virtual byte[] ToArray2()
      {
         if (!(InnerStream is System.IO.MemoryStream))
         {
            return null;
         }
         return ((System.IO.MemoryStream)InnerStream).ToArray();
      }
      /// <summary>
      /// A null stream is skipped, and Stream.Close may be called more than once.
      /// </summary>
      public virtual void CloseStream()
      {
         if (InnerStream != null)
         {
            InnerStream.Close();
         }
      }
      public virtual void FlushStream()
      {
         InnerStream.Flush();
      }
   }
}

namespace SqlFunctions
{
using System;
using System.Collections;
using System.IO;
using System.Text;
   /// <summary>
   /// A growable memory buffer whose members ToArray2 and IsSeekable hide the DataStream members of
   /// the same name. ToArray2 here returns the length, and IsSeekable here empties the buffer. A
   /// call through a DataStream-typed reference reaches the base members instead.
   /// </summary>
   internal sealed class ResettableBuffer : SqlFunctions.DataStream
   {
      public ResettableBuffer()
      {
         ;
      }
      public long ToArray2()
      {
         return InnerStream.Length;
      }
      public byte[] GetContents()
      {
         // The cast selects DataStream.ToArray2, which returns a copy of the bytes, because this
         // class's own ToArray2 hides it.
         return ((DataStream)this).ToArray2();
      }
      public void IsSeekable()
      {
         // Rewinds and then truncates, so the next write starts at offset 0 of an empty buffer.
         InnerStream.Position = 0L;
         InnerStream.SetLength(0L);
      }
   }
}

namespace SqlFunctions
{using System;
using System.Collections;
using System.IO;
using System.Text;
   /// <summary>
   /// MemoryStream wraps the caller's array without copying it and cannot grow. Writes overwrite
   /// that array in place, and the three-argument form exposes only the window from offset of
   /// length count, with position 0 at offset.
   /// </summary>
   internal sealed class ByteArrayStream : SqlFunctions.DataStream
   {
      internal ByteArrayStream(byte[] buffer)
         : base(new System.IO.MemoryStream(buffer))
      {
        
      }
      internal ByteArrayStream(byte[] buffer, int offset, int count)
         : base(new System.IO.MemoryStream(buffer, offset, count))
      {
         
      }
   }
}

namespace SqlFunctions
{
using System;
using System.Collections;
using System.IO;
using System.Text;
   internal sealed class FileByteStream : SqlFunctions.DataStream
   {
      internal FileByteStream(FileEntry entry)
         : this(entry.GetPath())
      {
         
      }
      /// <summary>
      /// Opens the file for reading while allowing other readers. Any failure is rethrown as
      /// IOException that keeps the original message and inner exception.
      /// </summary>
      internal FileByteStream(string path)
      {
         try
         {
            InnerStream = FileEntry.OpenStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
         }
         catch (System.Exception ex)
         {
            throw new System.IO.IOException(ex.Message, ex);
         }
      }
   }
}

namespace SqlFunctions
{
using System;
using System.Collections;
using System.IO;
using System.Text;
   internal sealed class FileWriteStream2 : SqlFunctions.DataStream
   {
      internal FileWriteStream2(string path)
         : this(path, false)
      {
         
      }
      internal FileWriteStream2(string path, bool append)
         : this(path, append, FileShare.None)
      {
         
      }
      /// <summary>
      /// With append set, FileMode.Append writes after any existing content. Otherwise
      /// FileMode.Create empties or creates the file. The shorter constructors default to no append
      /// and no sharing, and failures are rethrown as IOException.
      /// </summary>
      internal FileWriteStream2(string path, bool append, FileShare share)
      {
         try
         {
            this.InnerStream = FileEntry.OpenStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, share);
         }
         catch (System.Exception ex)
         {
            throw new System.IO.IOException(ex.Message, ex);
         }
      }
   }
}

namespace SqlFunctions
{
using System;
using System.IO;
using System.Text;
   internal class Encodings
   {
      /// <summary>
      /// A UTF-8 encoding that emits no byte order mark.
      /// </summary>
      private static readonly System.Text.Encoding Utf8NoBom = new UTF8Encoding(false);
   }
}

namespace SqlFunctions
{
using System;
using System.IO;
/// <summary>
/// FallbackChar fills empty table slots and, in BuildDecodeTable, also marks pages that have no
/// block yet. UnmappedChar marks charset or page entries to skip. The static constructor sizes
/// Table at 256 entries and fills it with FallbackChar.
/// </summary>
internal class EncodingTables
{
   public static char[] Table;
   public static char FallbackChar;
   public static char UnmappedChar;
   public static int MaxIndex;
   static EncodingTables()
   {
      Table = new char[256];
      FallbackChar = '\u01a0';
      UnmappedChar = '\u01a1';
      MaxIndex = 255;
      Fill(Table, '\u01a0');
   }
   /// <summary>
   /// 55296 to 56319 is U+D800 to U+DBFF, the high-surrogate range. The next method checks U+DC00
   /// to U+DFFF, the low-surrogate range.
   /// </summary>
   public static bool IsHighSurrogate(char value)
   {
      return ((value >= 55296) && (value < 56320));
   }
   public static bool IsLowSurrogate(char value)
   {
      return ((value >= 56320) && (value < 57344));
   }
   /// <summary>
   /// For each code whose charset character is not UnmappedChar, the high byte of the character
   /// gets a 256-slot block in table the first time it appears, and the slot for the low byte
   /// stores the code with bit 7 flipped. For example, code 65 maps to 193, and code 200 maps to
   /// 72. Block offsets are multiples of 256, so they can never equal FallbackChar (416), which
   /// marks an unassigned page. Table must hold 256 slots for each distinct high byte.
   /// </summary>
   internal static void BuildDecodeTable(char[] charset, char[] extraMappings, char[] table, char[] pageOffsets)
   {
      Fill(pageOffsets, FallbackChar);
      Fill(table, FallbackChar);
      int nextOffset = 0;
      for (int code = 0; code < charset.Length; code++)
      {
         char ch = charset[code];
         if (ch != UnmappedChar)
         {
            int slot;
            slot = ch >> 8;
            if (pageOffsets[slot] == FallbackChar)
            {
               pageOffsets[slot] = (char)nextOffset;
               nextOffset += 256;
            }
            slot = pageOffsets[slot] + (ch & 255);
            table[slot] = (char)(code >= 128 ? code - 128 : code + 128);
         }
      }
      // ExtraMappings is read as pairs (mapped value, source character). Pages are assigned the
      // same way, and the mapped value is stored as given, with no bit flip, overwriting any
      // earlier entry.
      if (extraMappings != null)
      {
         int pos = 0;
         while (pos < extraMappings.Length)
         {
            char mapped;
            mapped = extraMappings[pos++];
            char source;
            source = extraMappings[pos++];
            int slot;
            slot = source >> 8;
            if (pageOffsets[slot] == FallbackChar)
            {
               pageOffsets[slot] = (char)nextOffset;
               nextOffset += 256;
            }
            slot = pageOffsets[slot] + (source & 255);
            table[slot] = mapped;
         }
      }
   }
   /// <summary>
   /// Maps characters to codes. Here pageOffsets uses 0 to mean unassigned, so it must come in
   /// zero-filled, and blocks start at 256. Block 0 is therefore never filled and keeps
   /// FallbackChar in every slot. Later steps overwrite earlier ones for the same character:
   /// single-byte entries first, then pages, then extra.
   /// </summary>
   internal static void BuildEncodeTable(string[] pages, string singleByte, string removed, string extra, int first, int last, char[] table, char[] pageOffsets)
   {
      Fill(table, FallbackChar);
      int nextOffset = 256;
      char[][] pageChars;
      pageChars = new char[pages.Length][];
      char[] singleChars;
      singleChars = null;
      if (singleByte != null)
      {
         // ToCharArray makes copies, so the removals below change these arrays and not the
         // caller's strings.
         singleChars = singleByte.ToCharArray();
      }
      for (int i = 0; i < pages.Length; i++)
      {
         if (pages[i] != null)
         {
            pageChars[i] = pages[i].ToCharArray();
         }
      }
      // Removed is read as pairs (code, character). An entry is cleared only if it still holds
      // that character. A code below 256 targets the single-byte array when there is one, and any
      // other code targets page code >> 8 at index (code & 255) - first. For example, 0x8140 with
      // first 0x40 is page 0x81, index 0.
      if (removed != null)
      {
         int pos = 0;
         while (pos < removed.Length)
         {
            char code;
            code = removed[pos++];
            char ch;
            ch = removed[pos++];
            if (code < 256 && singleChars != null)
            {
               if (singleChars[code] == ch)
               {
                  singleChars[code] = UnmappedChar;
               }
            }
            else
            {
               if (pageChars[code >> 8][(code & 255) - first] == ch)
               {
                  pageChars[code >> 8][(code & 255) - first] = UnmappedChar;
               }
            }
         }
      }
      if (singleChars != null)
      {
         for (int i = 0; i < singleChars.Length; i++)
         {
            char ch;
            ch = singleChars[i];
            if (ch != UnmappedChar)
            {
               int offset;
               offset = pageOffsets[ch >> 8];
               if (offset == 0)
               {
                  offset = nextOffset;
                  nextOffset += 256;
                  pageOffsets[ch >> 8] = (char)offset;
               }
               // Stores the single-byte code i for that character.
               table[offset + (ch & 255)] = (char)i;
            }
         }
      }
      for (int i = 0; i < pages.Length; i++)
      {
         char[] page;
         page = pageChars[i];
         if (page != null)
         {
            for (int code = first; code <= last; code++)
            {
               char ch;
               ch = page[code - first];
               if (ch != UnmappedChar)
               {
                  int offset;
                  offset = pageOffsets[ch >> 8];
                  if (offset == 0)
                  {
                     offset = nextOffset;
                     nextOffset += 256;
                     pageOffsets[ch >> 8] = (char)offset;
                  }
                  // The stored code combines the page number and the code within the page. For
                  // example, page 0x81 and code 0x40 give 0x8140.
                  table[offset + (ch & 255)] = (char)((i << 8) | code);
               }
            }
         }
      }
      // Extra is read as (mapped value, character) pairs and applied last, so these override every
      // earlier mapping.
      if (extra != null)
      {
         for (int i = 0; i < extra.Length; i += 2)
         {
            char mapped;
            mapped = extra[i];
            char ch;
            ch = extra[i + 1];
            int slot;
            slot = ch >> 8;
            if (pageOffsets[slot] == 0)
            {
               pageOffsets[slot] = (char)nextOffset;
               nextOffset += 256;
            }
            slot = pageOffsets[slot] + (ch & 255);
            table[slot] = mapped;
         }
      }
   }
   public static void Fill(char[] array, char value)
   {
      for (int i = 0, n = array.Length; i < n; i++)
      {
         array[i] = value;
      }
   }
}
}
