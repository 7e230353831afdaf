using System.IO;
namespace DataAccess
{
	/// <summary>Provide access to a byte buffer.</summary>
	/// <remarks>Provide access to a byte buffer. This class can be used internally only.</remarks>
	internal sealed class ByteArrayStream:StreamWrapper
	{
		/// <summary>
		/// The MemoryStream wraps the caller's array; changes to the array are seen by reads.
		/// </summary>
		internal ByteArrayStream(byte[] buffer):base(new MemoryStream(buffer))
		{
		}
		
		/// <summary>
		/// Reads are limited to count bytes starting at index in the given array.
		/// </summary>
		internal ByteArrayStream(byte[] buffer, int index, int count):base(new MemoryStream(buffer, index, count))
		{
		}
	}
}
