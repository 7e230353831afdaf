namespace SqlFunctions
{
	/// <summary>Array and thread helpers of the crypto and transfer layers; this file holds the array copy.</summary>
	internal static partial class ArrayUtility
	{
		public static void Copy(System.Array source, int sourceIndex, System.Array destination, int destinationIndex, int length)
		{
			System.Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}
	}
}
