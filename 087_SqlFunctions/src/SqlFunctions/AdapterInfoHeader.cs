/*
 * Gives byte offsets for a native adapter record: length, interface index, a name pointer, a
 * two-pointer description block and a 4-byte physical address field.
 */
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class AdapterInfoHeader:NativeStructBase
{

protected override int Size
{
	get{ return AdapterInfoHeader.StructSize;}
}

internal static int LengthOffset = 0;
internal static int IfIndexOffset = AdapterInfoHeader.LengthOffset + 4;
internal static int NameOffset = AdapterInfoHeader.IfIndexOffset + 4;
internal static int DescriptionOffset = AdapterInfoHeader.NameOffset + StructBase.PTR_SIZE;
/// <summary>
/// With PTR_SIZE 8, the offsets are Name 8, Description 16, PhysicalAddress 32 and StructSize 36.
/// </summary>
internal static int PhysicalAddressOffset = AdapterInfoHeader.DescriptionOffset + (2 * StructBase.PTR_SIZE);
internal static int StructSize = AdapterInfoHeader.PhysicalAddressOffset + 4;
};
}
