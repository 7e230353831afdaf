/*
 * Collects written bytes in the memory stream that the base constructor creates, returns a copy of
 * them, and can be emptied for reuse.
 */
using System;
namespace DataAccess
{
	/// <summary>Buffer output to a memory buffer.</summary>
	internal sealed class GrowableBuffer:StreamWrapper
	{
        public GrowableBuffer()
        {

        }
		public new long IsSeekable()
		{
			return this.BaseStream.Length;
		}
        public byte[] GetBytes()
        {
            return this.ToArray2();
        }

        public void Reset()
        {
            // Rewinding before truncating makes the next write start at offset zero.
            this.BaseStream.Position = 0;
            this.BaseStream.SetLength(0);
        }
	}
}
