/*
 * Gives offsets for a native record of one pointer followed by a 256-byte buffer. StructSize is
 * 260 with 4-byte pointers and 264 with 8-byte pointers.
 */
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions {
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal sealed class NameBuffer:NativeStructBase
{

internal static int NameOffset = 0;
internal static int BufferOffset = NameBuffer.NameOffset + StructBase.PTR_SIZE;
internal static int StructSize = NameBuffer.BufferOffset + 256;

protected override int Size
{
	get{ return NameBuffer.StructSize;}
}

};
}
