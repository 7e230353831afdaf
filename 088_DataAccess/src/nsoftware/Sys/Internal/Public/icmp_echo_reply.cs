/*
 * Holds an IPv4 echo reply: int address, status and timing, data size and pointer, and an embedded
 * ip_option_information value.
 */
using System;
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct icmp_echo_reply
{
	public int Address;

	public int Status;

	public int RoundTripTime;

	public short DataSize;

	public short Reserved;

	public IntPtr Data;

	public ip_option_information Options;
}
