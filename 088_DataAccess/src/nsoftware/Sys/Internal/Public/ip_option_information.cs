/*
 * Holds four single-byte option fields followed by an IntPtr to the option data.
 */
using System;
namespace nsoftware.Sys.Internal.Public;

[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal struct ip_option_information
{
	public byte Ttl;

	public byte Tos;

	public byte Flags;

	public byte OptionsSize;

	public IntPtr OptionsData;
}
