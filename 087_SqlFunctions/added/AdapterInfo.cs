using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace SqlFunctions
{
	/// <summary>One network adapter as IpHelper.LoadAdapters lists it: its interface index and its first IPv4 and IPv6 addresses.</summary>
	internal sealed class AdapterInfo
	{
		public int Index;
		public string IpAddress = "";
		public string IpV6Address = "";
	}

	/// <summary>Reads an AdapterInfo from either native adapter list (GetAdaptersAddresses or the older GetAdaptersInfo).</summary>
	internal static class AdapterInfoConverter
	{
		public static AdapterInfo X(AdapterAddresses adapter)
		{
			AdapterInfo info = new AdapterInfo();
			info.Index = adapter.IfIndex();
			for (UnicastAddress u = adapter.FirstUnicastAddress(); u != null; u = u.Next())
			{
				IPAddress ip = u.Address();
				if (ip == null)
				{
					continue;
				}
				if (ip.AddressFamily == AddressFamily.InterNetwork && info.IpAddress.Length == 0)
				{
					info.IpAddress = ip.ToString();
				}
				else if (ip.AddressFamily == AddressFamily.InterNetworkV6 && info.IpV6Address.Length == 0)
				{
					info.IpV6Address = ip.ToString();
				}
			}
			return info;
		}

		public static AdapterInfo X(AdapterInfoNode node)
		{
			AdapterInfo info = new AdapterInfo();
			info.Index = node.Index();
			info.IpAddress = node.IpAddress();
			return info;
		}
	}

	/// <summary>
	/// A record of the IP_ADAPTER_INFO list (GetAdaptersInfo, the API before Vista): Next, ComboIndex,
	/// AdapterName[260], Description[132], AddressLength, Address[8], Index, Type, DhcpEnabled,
	/// CurrentIpAddress, then IpAddressList (an IP_ADDR_STRING whose text follows its Next pointer).
	/// </summary>
	internal sealed class AdapterInfoNode : NativeStructBase
	{
		internal static int NextOffset = 0;
		internal static int IndexOffset = StructBase.PTR_SIZE + 4 + 260 + 132 + 4 + 8;
		internal static int CurrentIpOffset = (IndexOffset + 12 + StructBase.PTR_SIZE - 1) / StructBase.PTR_SIZE * StructBase.PTR_SIZE;
		internal static int IpAddressTextOffset = CurrentIpOffset + 2 * StructBase.PTR_SIZE;
		internal static int TotalSize = StructBase.PTR_SIZE == 8 ? 704 : 640;

		protected override int Size
		{
			get { return TotalSize; }
		}

		/// <summary>The head of the machine's adapter list; the buffer grows once when the API asks for more.</summary>
		internal AdapterInfoNode()
		{
			int size = TotalSize;
			int rc = IpHelper.GetAdaptersInfo(this.p, ref size);
			if (rc == 111)
			{
				ReAlloc(size);
				rc = IpHelper.GetAdaptersInfo(this.p, ref size);
			}
			if (rc != 0)
			{
				throw new CSystemException(rc);
			}
		}

		internal AdapterInfoNode(IntPtr pointer) : base(false, pointer)
		{
		}

		/// <summary>The next adapter, or null at the end of the list.</summary>
		internal AdapterInfoNode a()
		{
			IntPtr next = ReadIntPtr(NextOffset);
			return next == IntPtr.Zero ? null : new AdapterInfoNode(next);
		}

		internal int Index()
		{
			return ReadInt32(IndexOffset);
		}

		internal string IpAddress()
		{
			return ReadCString(IpAddressTextOffset, 16);
		}
	}

	internal abstract partial class NativeStructBase
	{
		/// <summary>The native record a view stands for.</summary>
		public static explicit operator IntPtr(NativeStructBase view)
		{
			return view.p;
		}

		/// <summary>A SOCKADDR_INET (28 bytes, zeroed) holding the address, for the calls that take a source address.</summary>
		internal static IntPtr m(IPAddress address)
		{
			IntPtr block = Marshal.AllocHGlobal(28);
			Marshal.Copy(new byte[28], 0, block, 28);
			byte[] bytes = address.GetAddressBytes();
			if (address.AddressFamily == AddressFamily.InterNetworkV6)
			{
				Marshal.WriteInt16(block, 0, 23);
				Marshal.Copy(bytes, 0, block + 8, 16);
				Marshal.WriteInt32(block, 24, (int)address.ScopeId);
			}
			else
			{
				Marshal.WriteInt16(block, 0, 2);
				Marshal.Copy(bytes, 0, block + 4, 4);
			}
			return block;
		}
	}
}
