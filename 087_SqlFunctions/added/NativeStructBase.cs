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
	internal abstract partial class NativeStructBase : IDisposable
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
		/// <summary>The address that the SOCKET_ADDRESS at offset points to (a sockaddr_in or sockaddr_in6), or null.</summary>
		protected System.Net.IPAddress v(int offset)
		{
			IntPtr sockaddr = ReadIntPtr(offset);
			if (sockaddr == IntPtr.Zero)
			{
				return null;
			}
			short family = Marshal.ReadInt16(sockaddr);
			if (family == (short)System.Net.Sockets.AddressFamily.InterNetworkV6)
			{
				byte[] address = new byte[16];
				Marshal.Copy(sockaddr + 8, address, 0, 16);
				return new System.Net.IPAddress(address, (uint)Marshal.ReadInt32(sockaddr, 24));
			}
			byte[] v4 = new byte[4];
			Marshal.Copy(sockaddr + 4, v4, 0, 4);
			return new System.Net.IPAddress(v4);
		}

		/// <summary>The address list node that the pointer points to, or null.</summary>
		protected IpAddressEntry f(IntPtr pointer)
		{
			return pointer == IntPtr.Zero ? null : new IpAddressEntry(false, pointer);
		}

		/// <summary>The unicast address node that the pointer points to, or null.</summary>
		protected UnicastAddress e(IntPtr pointer)
		{
			return pointer == IntPtr.Zero ? null : new UnicastAddress(false, pointer);
		}

		/// <summary>The IP_ADDR_STRING node that the pointer points to, or null.</summary>
		protected IpAddressNode u(IntPtr pointer)
		{
			return pointer == IntPtr.Zero ? null : new IpAddressNode(false, pointer);
		}

		/// <summary>The IP_ADDR_STRING node held inline at offset.</summary>
		protected IpAddressNode r(int offset)
		{
			return new IpAddressNode(false, this.p + offset);
		}
	}

	/// <summary>
	/// An IP_ADDR_STRING node of the IP helper API: the next node, the address text (16 bytes), the
	/// mask text (16 bytes) and a context value.
	/// </summary>
	internal sealed class IpAddressNode : NativeStructBase
	{
		internal static int NextOffset = 0;
		internal static int AddressOffset = IpAddressNode.NextOffset + StructBase.PTR_SIZE;
		internal static int MaskOffset = IpAddressNode.AddressOffset + 16;
		internal static int ContextOffset = IpAddressNode.MaskOffset + 16;
		internal static int F = IpAddressNode.ContextOffset + 4 + (StructBase.PTR_SIZE == 8 ? 4 : 0);

		protected override int Size
		{
			get { return IpAddressNode.F; }
		}

		internal IpAddressNode(bool ownsMemory, IntPtr pointer) : base(ownsMemory, pointer)
		{
		}

		/// <summary>The next node, or null at the end of the list.</summary>
		internal IpAddressNode L()
		{
			return u(ReadIntPtr(IpAddressNode.NextOffset));
		}

		/// <summary>The address text of this node.</summary>
		internal IpAddressText O()
		{
			return new IpAddressText(ReadCString(IpAddressNode.AddressOffset, 16));
		}
	}

	/// <summary>The dotted text of an IP address (IP_ADDRESS_STRING); c gives it.</summary>
	internal sealed class IpAddressText
	{
		private readonly string text;

		internal IpAddressText(string text)
		{
			this.text = text;
		}

		internal string c()
		{
			return this.text;
		}
	}

	/// <summary>A Win32 error code that an IP helper call returned.</summary>
	internal sealed class CSystemException : System.ComponentModel.Win32Exception
	{
		internal CSystemException(int code) : base(code)
		{
		}
	}

	/// <summary>The network parameters of the host (GetNetworkParams), as IpHelper.GetNetworkParameters reads them.</summary>
	internal sealed class NetworkParameters
	{
		internal string hostName;
		internal string domainName;
		internal int nodeType;
		internal string dnsServer;
		internal string otherDNSServers;
		internal string scopeId;
		internal bool routingEnabled;
		internal bool proxyEnabled;
		internal bool dnsEnabled;
	}
}
