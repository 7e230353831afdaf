/*
 * Gives offsets for a native list-node header: 4-byte length, 4-byte flags, a next pointer, then a
 * data block two pointers wide.
 */
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class AdapterHeader:NativeStructBase
{

protected override int Size
{
	get{ return AdapterHeader.HeaderSize;}
}

internal static int HeaderLengthOffset = 0;/* 0 */
internal static int HeaderFlagsOffset = AdapterHeader.HeaderLengthOffset + 4;/* 4 */
internal static int HeaderNextOffset = AdapterHeader.HeaderFlagsOffset + 4;/* 8 */
/// <summary>
/// With PTR_SIZE 8, the data offset is 16 and HeaderSize is 32, instead of the 12 and 20 that hold
/// for 4-byte pointers.
/// </summary>
internal static int HeaderDataOffset = AdapterHeader.HeaderNextOffset + StructBase.PTR_SIZE;/* 12 */
internal static int HeaderSize = AdapterHeader.HeaderDataOffset + (2 * StructBase.PTR_SIZE);/* 20 */
};
}
