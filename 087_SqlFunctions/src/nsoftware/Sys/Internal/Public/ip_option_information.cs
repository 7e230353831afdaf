/*
 * Holds four single-byte fields followed by a native pointer. Alignment places the pointer at
 * offset 4 on 32-bit and at offset 8 on 64-bit.
 */
using System;
using System.ComponentModel;
namespace nsoftware.Sys.Internal.Public
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal struct ip_option_information
	{
		public byte Ttl;

		public byte Tos;

		public byte Flags;

		public byte OptionsSize;

		public IntPtr OptionsData;
	}
}
