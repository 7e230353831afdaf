using System;
using System.Text;

namespace SqlFunctions
{
	/// <summary>The text and byte calls SymmetricCipher makes of its buffers.</summary>
	internal sealed partial class ByteBuffer
	{
		// 090's ByteQueue set: the bytes replaced by value
		public void X(byte[] value) { SetBytes(value); }

		// the held text (UTF-8)
		public string s() { return GetString(); }

		// whether the held bytes equal the first count bytes of value
		public bool s(byte[] value, int count)
		{
			if (count != length) return false;
			for (int i = 0; i < count; i++) if (data[i] != value[i]) return false;
			return true;
		}

		// 089's ByteBuffer2.TH: where the text first holds value, -1 when it does not
		public int vt(string value) { return GetString().IndexOf(value, StringComparison.Ordinal); }

		// whether the text equals value, in any case (the KeyPasswordAlgorithm names as the user gives them)
		public bool vv(string value) { return string.Equals(GetString(), value, StringComparison.OrdinalIgnoreCase); }

		// whether the text equals value
		public bool vY(string value) { return string.Equals(GetString(), value, StringComparison.Ordinal); }

		// 089's ByteBuffer2.Nq: the text's character at index
		public char vh(int index) { return GetString()[index]; }

		// the length set to count: cut, or filled with zeros
		public void vA(int count)
		{
			EnsureCapacity(count);
			if (count > length) Array.Clear(data, length, count - length);
			length = count;
		}

		// a copy of other's bytes
		public void vS(ByteBuffer other) { SetBytes(other.e()); }

		// one byte appended
		public void c(byte value) { EnsureCapacity(length + 1); data[length++] = value; }

		// 089's ByteBuffer2.m: the text put in upper case
		public void Y() { SetString(GetString().ToUpperInvariant()); }

		// text appended
		public void Y(string text) { Append(text); }

		// 089's ByteBuffer2.H: the text put in lower case
		public void O() { SetString(GetString().ToLowerInvariant()); }

		// 089's ByteBuffer2.C: a text formatted in the printf manner appended (each %s or %d takes the next argument)
		public void i(string format, object[] args)
		{
			StringBuilder text = new StringBuilder();
			int next = 0;
			for (int p = 0; p < format.Length; p++)
			{
				if (format[p] == '%' && p + 1 < format.Length && (format[p + 1] == 's' || format[p + 1] == 'd') && next < args.Length)
				{
					text.Append(Convert.ToString(args[next++], System.Globalization.CultureInfo.InvariantCulture));
					p++;
				}
				else
				{
					text.Append(format[p]);
				}
			}
			Append(text.ToString());
		}

		// 089's ByteBuffer2.TT: each oldValue replaced by newValue
		public void r(string oldValue, string newValue) { SetString(GetString().Replace(oldValue, newValue)); }
	}

	internal sealed partial class ChunkBuffer
	{
		// emptied
		public void c() { Clear(); }

		// the first count bytes of value appended
		public void d(byte[] value, int count)
		{
			int old = this.data.Length;
			Array.Resize(ref this.data, old + count);
			Array.Copy(value, 0, this.data, old, count);
		}

		// value appended
		public void O(byte[] value) { d(value, value.Length); }

		// 090's ByteQueue.mE: the first count bytes dropped
		public void IO(int count) { this.data = e(count); }

		// the bytes from index on
		public byte[] e(int index)
		{
			byte[] tail = new byte[this.data.Length - index];
			Array.Copy(this.data, index, tail, 0, tail.Length);
			return tail;
		}
	}

	internal abstract partial class IDataStream
	{
		// 090's DataStream close
		public void tF() { Close(); }

		// 089's ByteSink.rL over a whole buffer: the bytes written
		public void xq(byte[] buffer) { yp(buffer, 0, buffer.Length); }
	}

	internal static partial class ArrayUtility
	{
		// 089's CollectionHelper.K: count bytes from one array to another
		public static void P(byte[] source, int sourceIndex, byte[] target, int targetIndex, int count) { Array.Copy(source, sourceIndex, target, targetIndex, count); }
	}
}
