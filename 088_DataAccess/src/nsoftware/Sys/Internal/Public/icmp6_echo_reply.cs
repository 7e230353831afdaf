/*
 * Holds an IPv6 echo reply with its address, status, round-trip time and data pointer. Pack = 1
 * leaves no padding between the fields.
 */
using System;
using System.Runtime.InteropServices;
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
internal struct icmp6_echo_reply
{
	public ipv6_address_ex Address;

	public uint Status;

	public uint RoundTripTime;

	public IntPtr Data;
}
