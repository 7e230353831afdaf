namespace SqlFunctions
{
	/// <summary>Array helpers of the decoders: the copy (overlapping ranges allowed) and the fill of a range.</summary>
	internal static partial class ArrayHelper
	{
		public static void Copy(System.Array source, int sourceIndex, System.Array destination, int destinationIndex, int length)
		{
			System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}

		/// <summary>The copy under the name that the TLS layer calls.</summary>
		public static void b(System.Array source, int sourceIndex, System.Array destination, int destinationIndex, int length)
		{
			System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}
	}

	internal static class ArrayFiller
	{
		/// <summary>Sets the items from fromIndex up to toIndex (excluded) to value.</summary>
		public static void Fill<T>(T[] array, int fromIndex, int toIndex, T value)
		{
			System.Array.Fill(array, value, fromIndex, toIndex - fromIndex);
		}
	}
}
