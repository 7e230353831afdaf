/*
 * Holds a codes array, a names array and a name-to-index dictionary together, storing the
 * references passed in.
 */
namespace OAuthClient
{
	internal class NameIndex
	{
		public readonly int[] Codes;
		public readonly string[] Names;
		public readonly VariableDictionary<string, int> NameToIndex;
		public NameIndex(int[] codes, string[] names, VariableDictionary<string, int> nameToIndex)
		{
			this.Codes = codes;
			this.Names = names;
			this.NameToIndex = nameToIndex;
		}
	}
}
