/*
 * Holds three ints, two shorts, a native pointer and then an embedded ip_option_information. With
 * default alignment, Data starts at offset 16.
 */
using System;
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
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
}
