/*
 * Gives offsets for a native address-list node: length, flags, a next pointer and a two-pointer
 * data block. With PTR_SIZE 8, DataOffset is 16 and StructSize is 32.
 */
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class AddressHeader:NativeStructBase
{

protected override int Size
{
	get{ return AddressHeader.StructSize;}
}

internal static int LengthOffset = 0;
internal static int FlagsOffset = AddressHeader.LengthOffset + 4;
internal static int NextOffset = AddressHeader.FlagsOffset + 4;
internal static int DataOffset = AddressHeader.NextOffset + StructBase.PTR_SIZE;
internal static int StructSize = AddressHeader.DataOffset + (2 * StructBase.PTR_SIZE);
};
}
