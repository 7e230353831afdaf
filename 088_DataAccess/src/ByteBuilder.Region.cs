namespace DataAccess
{
	internal partial class ByteBuilder
	{
		/// <summary>
		/// Whether length bytes of one array from an offset equal those of another from its offset (NativeDsaAlgorithm reads
		/// an exported key blob's magic number so); a range past an array's end is no match.
		/// </summary>
		public static bool a(byte[] data, int dataOffset, byte[] other, int otherOffset, int length)
		{
			if (data == null || other == null || dataOffset + length > data.Length || otherOffset + length > other.Length)
			{
				return false;
			}
			for (int k = 0; k < length; k++)
			{
				if (data[dataOffset + k] != other[otherOffset + k])
				{
					return false;
				}
			}
			return true;
		}
	}
}
