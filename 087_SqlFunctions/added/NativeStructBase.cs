using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SqlFunctions
{
	/// <summary>Sizes shared by the native structure layouts.</summary>
	internal static class StructBase
	{
		public static int PTR_SIZE = IntPtr.Size;
	}

	/// <summary>
	/// A view of a native structure (the IP helper API's adapter, address and name records) at p:
	/// the subclass gives the layout and its Size; this class reads and writes fields by byte offset.
	/// A structure made with no pointer owns a zeroed block of Size bytes and frees it.
	/// </summary>
	internal abstract class NativeStructBase : IDisposable
	{
		internal IntPtr p;
		private bool ownsMemory;

		protected abstract int Size { get; }

		protected NativeStructBase()
		{
			ReAlloc(this.Size);
		}

		protected NativeStructBase(bool ownsMemory, IntPtr pointer)
		{
			this.ownsMemory = ownsMemory;
			this.p = pointer;
		}

		~NativeStructBase()
		{
			Free();
		}

		public void Dispose()
		{
			Free();
			GC.SuppressFinalize(this);
		}

		private void Free()
		{
			if (this.ownsMemory && this.p != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(this.p);
			}
			this.p = IntPtr.Zero;
		}

		/// <summary>Replaces the owned block by a zeroed one of the given size.</summary>
		protected void ReAlloc(int size)
		{
			Free();
			this.p = Marshal.AllocHGlobal(size);
			for (int i = 0; i < size; i++)
			{
				Marshal.WriteByte(this.p, i, 0);
			}
			this.ownsMemory = true;
		}

		protected byte ReadByte(int offset)
		{
			return Marshal.ReadByte(this.p, offset);
		}

		protected int ReadInt32(int offset)
		{
			return Marshal.ReadInt32(this.p, offset);
		}

		protected IntPtr ReadIntPtr(int offset)
		{
			return Marshal.ReadIntPtr(this.p, offset);
		}

		/// <summary>An unsigned little-endian number of count bytes.</summary>
		protected long ReadLong(int offset, int count)
		{
			long value = 0;
			for (int i = count - 1; i >= 0; i--)
			{
				value = (value << 8) | Marshal.ReadByte(this.p, offset + i);
			}
			return value;
		}

		protected byte[] ReadBString(int offset, int count)
		{
			byte[] bytes = new byte[count];
			Marshal.Copy(this.p + offset, bytes, 0, count);
			return bytes;
		}

		/// <summary>An inline zero-ended ANSI text of at most max bytes.</summary>
		protected string ReadCString(int offset, int max)
		{
			return ReadCString(offset, max, false);
		}

		/// <summary>An inline zero-ended text of at most max bytes; wide: UTF-16.</summary>
		protected string ReadCString(int offset, int max, bool wide)
		{
			byte[] bytes = ReadBString(offset, max);
			if (wide)
			{
				string text = Encoding.Unicode.GetString(bytes);
				int end = text.IndexOf('\0');
				return end < 0 ? text : text.Substring(0, end);
			}
			int length = Array.IndexOf(bytes, (byte)0);
			return Encoding.Default.GetString(bytes, 0, length < 0 ? bytes.Length : length);
		}

		/// <summary>The ANSI text that the pointer at offset points to.</summary>
		protected string ReadPCHARString(int offset)
		{
			IntPtr text = ReadIntPtr(offset);
			return text == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(text);
		}

		/// <summary>The UTF-16 text that the pointer at offset points to.</summary>
		protected string ReadPWCHARString(int offset)
		{
			IntPtr text = ReadIntPtr(offset);
			return text == IntPtr.Zero ? null : Marshal.PtrToStringUni(text);
		}

		/// <summary>The address of a structure held inline at offset.</summary>
		protected IntPtr ReadStruct(int offset, int size)
		{
			return this.p + offset;
		}

		protected void WriteBString(int offset, byte[] bytes, int count)
		{
			Marshal.Copy(bytes, 0, this.p + offset, count);
		}

		protected void WriteInt16(int offset, short value)
		{
			Marshal.WriteInt16(this.p, offset, value);
		}

		protected void WriteInt32(int offset, int value)
		{
			Marshal.WriteInt32(this.p, offset, value);
		}
	}
}
