using System.IO;

namespace DataAccess
{
	/// <summary>The tables of the LZ match finders: s is the CRC-32 table (polynomial 0xEDB88320) used to hash bytes.</summary>
	internal static class LzTables
	{
		public static readonly uint[] s = MakeCrcTable();

		private static uint[] MakeCrcTable()
		{
			uint[] table = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint r = i;
				for (int j = 0; j < 8; j++)
				{
					r = (r & 1) != 0 ? (r >> 1) ^ 0xEDB88320 : r >> 1;
				}
				table[i] = r;
			}
			return table;
		}
	}

	/// <summary>The input window of an LZ encoder: the stream it reads, the bytes it holds and the match lengths in it.</summary>
	internal interface ILzEncoder
	{
		void SetInputStream(Stream stream);
		void ReleaseInputStream();
		void Reset();
		byte PeekByte(int index);
		uint GetMatchLength(int index, uint distance, uint limit);
		uint GetAvailableBytes();
	}

	/// <summary>Finds the matches of the current position in an LZ window (sizes, matches, skips).</summary>
	internal interface IMatchFinder
	{
		void ConfigureWindow(uint historySize, uint keepAddBufferBefore, uint maxMatchLength, uint keepAddBufferAfter);
		uint EncodeMatches(uint[] distances);
		void SkipPositions(uint num);
	}
}
