// IcmpNative.cs's native side: icmp.dll / iphlpapi.dll ICMP echo calls, local memory and last-error helpers, declared with
// the Windows SDK signatures (they compile everywhere and run on Windows only).
using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
	// IcmpNative.SendEcho6's sockaddr_in6 (ws2ipdef.h SOCKADDR_IN6: family, port, flow info, 16 address bytes, scope id)
	[StructLayout(LayoutKind.Sequential)]
	internal struct sockaddr_in6
	{
		public short Family;
		public ushort Port;
		public uint FlowInfo;
		public in6_addr In6Address;
		public uint ScopeID;

		// IcmpNative.SendEcho6's constructor: family AF_INET6 (23), the rest as given
		public sockaddr_in6(ushort port, uint flowInfo, byte[] address, uint scopeId)
		{
			Family = 23;
			Port = port;
			FlowInfo = flowInfo;
			In6Address = new in6_addr { Bytes = address };
			ScopeID = scopeId;
		}
	}

	// sockaddr_in6.In6Address (in6addr.h IN6_ADDR: 16 bytes inline)
	[StructLayout(LayoutKind.Sequential)]
	internal struct in6_addr
	{
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public byte[] Bytes;
	}

	// icmp.dll's IcmpCreateFile / IcmpCloseHandle / IcmpSendEcho (IcmpNative.CreateIcmpHandle, CloseIcmpHandle, SendEchoViaIcmp)
	internal static class CICMPDLL
	{
		// IcmpNative.CreateIcmpHandle
		[DllImport("icmp.dll", SetLastError = true)]
		public static extern IntPtr IcmpCreateFile();

		// IcmpNative.CloseIcmpHandle
		[DllImport("icmp.dll", SetLastError = true)]
		public static extern bool IcmpCloseHandle(IntPtr handle);

		// IcmpNative.SendEchoViaIcmp
		[DllImport("icmp.dll", SetLastError = true)]
		public static extern int IcmpSendEcho(IntPtr handle, int destination, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);
	}

	// iphlpapi.dll's ICMP calls (IcmpNative.CreateIphlpIcmpHandle, CreateIcmp6Handle, CloseIphlpIcmpHandle, SendEchoViaIphlp, SendEcho6)
	internal static class CIPHLPDLL
	{
		// IcmpNative.CreateIphlpIcmpHandle
		[DllImport("iphlpapi.dll", SetLastError = true)]
		public static extern IntPtr IcmpCreateFile();

		// IcmpNative.CreateIcmp6Handle
		[DllImport("iphlpapi.dll", SetLastError = true)]
		public static extern IntPtr Icmp6CreateFile();

		// IcmpNative.CloseIphlpIcmpHandle
		[DllImport("iphlpapi.dll", SetLastError = true)]
		public static extern bool IcmpCloseHandle(IntPtr handle);

		// IcmpNative.SendEchoViaIphlp
		[DllImport("iphlpapi.dll", SetLastError = true)]
		public static extern int IcmpSendEcho(IntPtr handle, int destination, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);

		// IcmpNative.SendEcho6
		[DllImport("iphlpapi.dll", SetLastError = true)]
		public static extern int Icmp6SendEcho2(IntPtr handle, IntPtr eventHandle, IntPtr apcRoutine, IntPtr apcContext, ref sockaddr_in6 source, ref sockaddr_in6 destination, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);
	}

	// IcmpNative's memory and last-error helpers
	internal static class NSSystem
	{
		// IcmpNative.AllocateLocalMemory: the reply buffer
		public static IntPtr AllocHLocal(int size) { return Marshal.AllocHGlobal(size); }

		// IcmpNative.FreeLocalMemory: frees and clears the caller's pointer
		public static void FreeHLocal(ref IntPtr memory)
		{
			if (memory != IntPtr.Zero) Marshal.FreeHGlobal(memory);
			memory = IntPtr.Zero;
		}

		// IcmpNative.CopyBytesFromPointer
		public static byte[] PtrToByteArray(IntPtr pointer, int length)
		{
			byte[] bytes = new byte[length];
			Marshal.Copy(pointer, bytes, 0, length);
			return bytes;
		}

		// IcmpNative.GetLastErrorMessage: the text of the last native error
		public static string FormatLastError() { return new System.ComponentModel.Win32Exception(Marshal.GetLastPInvokeError()).Message; }

		// IcmpNative.ResetLastError
		public static void ClearLastError() { Marshal.SetLastPInvokeError(0); }

		// IcmpNative.GetLastErrorCode
		public static int GetLastError() { return Marshal.GetLastPInvokeError(); }
	}
}
