/*
 * Keeps continuation tokens; TakeTokens returns them as an array and clears the list.
 */
using MelmeTro;

namespace OAuthClient
{
	internal class TokenListState : IStorage
	{
		private ItemList<string> tokens = new ItemList<string>();

		public string[] TakeTokens()
		{
			string[] result = tokens.S();
			tokens.Clear();
			return result;
		}

		public void Reset()
		{
			tokens.Clear();
		}
	}
}
