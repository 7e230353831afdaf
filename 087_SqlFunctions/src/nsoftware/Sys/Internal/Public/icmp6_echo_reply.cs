/*
 * Pack = 1 removes padding. The fields are the 26-byte ipv6_address_ex, two uints and then the
 * pointer, 38 bytes on 32-bit and 42 on 64-bit.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct icmp6_echo_reply
	{
		public ipv6_address_ex Address;

		public uint Status;

		public uint RoundTripTime;

		public IntPtr Data;
	}
}
