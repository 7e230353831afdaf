// Helpers of the OData driver: ExceptionFormatter (the text of an
// exception, put into the driver's own errors: N, Format, GetMessage), CollectionHelper (d puts a
// value under a key of a table, i reads it, null when missing) and ByteSink, the byte stream base
// of the driver's buffers and codecs: it reads and writes through the stream it wraps, if any (a Stream cast to
// ByteSink is wrapped so); the subclasses override what they hold themselves.
using System;
using System.Collections;

namespace ODataProvider {
    internal partial class ExceptionFormatter {
        public static string N(Exception e) {
            if (e == null) return "";
            return string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message;
        }

        public static string Format(Exception e) { return N(e); }

        public static string GetMessage(Exception e) { return N(e); }
    }

    internal static partial class CollectionHelper {
        public static void d(IDictionary table, object key, object value) { table[key] = value; }

        public static object i(IDictionary table, object key) { return key == null || !table.Contains(key) ? null : table[key]; }
    }

    internal abstract partial class ByteSink {
        private readonly System.IO.Stream inner;

        protected ByteSink() { }

        protected ByteSink(System.IO.Stream inner) { this.inner = inner; }

        public virtual int ReadByte() { return inner == null ? -1 : inner.ReadByte(); }

        public virtual int Read(byte[] data, int offset, int count) {
            if (inner != null) return inner.Read(data, offset, count);
            int n = 0;
            while (n < count) {
                int b = ReadByte();
                if (b < 0) break;
                data[offset + n++] = (byte)b;
            }
            return n == 0 && count > 0 ? -1 : n;
        }

        public virtual int ReadAll(byte[] data) { return Read(data, 0, data.Length); }

        public virtual void WriteByte(int value) {
            if (inner == null) throw new NotSupportedException();
            inner.WriteByte((byte)value);
        }

        public virtual void Write(byte[] data, int offset, int count) {
            if (inner != null) {
                inner.Write(data, offset, count);
                return;
            }
            for (int i = 0; i < count; i++) WriteByte(data[offset + i]);
        }

        public virtual void WriteAll(byte[] data) { Write(data, 0, data.Length); }

        /// <summary>The bytes left to read: the inner stream's rest when it knows its length, else none (Bzip2InputStream takes
        /// its source's at the start as its total and tells total minus the rest as the bytes read).</summary>
        public virtual int AvailableBytes() { return inner != null && inner.CanSeek ? (int)(inner.Length - inner.Position) : 0; }

        // LzwDecoder's short names, as its twin 088's LzwDecoder (GzipStreams.cs) calls its DataStream: hr ReadByte, rJ Read,
        // qb the bytes of a decoded code written.
        public int hr() { return ReadByte(); }

        public int rJ(byte[] data, int offset, int count) { return Read(data, offset, count); }

        public void qb(byte[] data) { WriteAll(data); }

        public virtual void Close() {
            if (inner != null) inner.Close();
        }

        // A .NET stream seen as a sink: DeflateCodec2 casts its MemoryStream so ((ByteSink)(Stream)output). ByteSink is not
        // a Stream: its subclasses override only its own members (ReadAll, WriteAll, ...), none of Stream's abstract ones.
        public static explicit operator ByteSink(System.IO.Stream stream) { return new StreamSink(stream); }

        private sealed class StreamSink : ByteSink {
            public StreamSink(System.IO.Stream stream) : base(stream) { }
        }
    }
}

namespace ODataProvider {
    /// <summary>The digits of a ScaledNumber: an unsigned whole number read from its digit string.</summary>
    internal sealed class ScaledNumberDigits {
        private readonly System.Numerics.BigInteger value;

        public ScaledNumberDigits(string digits) { value = System.Numerics.BigInteger.Parse(digits, System.Globalization.CultureInfo.InvariantCulture); }

        public override string ToString() { return value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
    }
}

namespace ODataProvider {
    /// <summary>Checks on the parts of a statement (H: a name that is null or empty).</summary>
    internal static partial class ExpressionChecker {
        public static bool H(string name) { return string.IsNullOrEmpty(name); }
    }
}

namespace ODataProvider {
    /// <summary>Shared empty values (I: no bytes).</summary>
    internal static partial class EmptyBytes {
        public static readonly byte[] I = new byte[0];
    }

    /// <summary>A byte stream that reads an array (the data of an archive entry, ...).</summary>
    internal sealed class ByteArrayStream : ByteSink {
        public ByteArrayStream(byte[] data) : base(new System.IO.MemoryStream(data, false)) { }
    }

    /// <summary>A file by its path: N whether it exists, m its length in bytes.</summary>
    internal sealed partial class SchemaPath {
        private readonly string path;

        public SchemaPath(string path) { this.path = path; }

        public bool N() { return System.IO.File.Exists(path); }

        public long m() { return new System.IO.FileInfo(path).Length; }
    }
}
