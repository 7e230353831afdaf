/*
 * Mutable cursor state for walking a text: the text, start, end and last indexes, a step, a
 * delimiter and the current character, each with an unchecked getter and setter. It starts at
 * index 0 with step 1, end and last at -1, and empty text.
 */
namespace DataAccess
{



	internal sealed class TokenState : BaseCommand
	{
		public TokenState()
		{
			startIndex = 0;
			step = 1;
            endIndex = -1;
            lastIndex = -1;
            currentChar = 0;
			delimiter = '\x0';
		}
		/// <summary>
		/// The current character is stored and returned as an int, so an unset character reads back
		/// as 0.
		/// </summary>
		public int GetCurrentChar()
		{
			return currentChar;
		}
		public void SetCurrentChar(char value)
		{
			currentChar = value;
		}
		public char GetDelimiter()
		{
			return delimiter;
		}
		public void SetDelimiter(char value)
		{
			delimiter = value;
		}
		public string GetText()
		{
			return text;
		}
		public void SetText(string value)
		{
			text = value;
		}
		public int GetStartIndex()
		{
			return startIndex;
		}
		public void SetStartIndex(int value)
		{
			startIndex = value;
		}
		public int GetEndIndex()
		{
			return endIndex;
		}
		public void SetEndIndex(int value)
		{
			endIndex = value;
		}
		public int GetLastIndex()
		{
			return lastIndex;
		}
		public void SetLastIndex(int value)
		{
			lastIndex = value;
		}
		public int GetStep()
		{
			return step;
		}
		public void SetStep(int value)
		{
			step = value;
		}
		private int startIndex;
		private int step;
		private int endIndex;
		private char delimiter;
		private string text = "";
		private int lastIndex;
		private int currentChar;
	}
}
