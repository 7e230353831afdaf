/*
 * Two separator characters and four integers (start and end offsets, code length and code offset),
 * set by the six-argument constructor and read through getters. Nothing changes them after
 * construction. The default constructor leaves both characters as the null character and every
 * number zero.
 */
namespace DataAccess
{



	internal sealed class SeparatorSet : BaseCommand
	{
		public SeparatorSet()
		{
			componentSeparator = '\x0';
			repetitionSeparator = '\x0';
			startOffset = 0;
			endOffset = 0;
            codeLength = 0;
            codeOffset = 0;
		}
		/// <summary>
		/// Arguments are stored without checks; nothing here relates the offsets to each other or
		/// to the code length.
		/// </summary>
		public SeparatorSet(char componentSeparator, char repetitionSeparator, int startOffset, int endOffset, int codeLength, int codeOffset)
		{
			this.componentSeparator = componentSeparator;
			this.repetitionSeparator = repetitionSeparator;
			this.startOffset = startOffset;
			this.endOffset = endOffset;
			this.codeLength = codeLength;
			this.codeOffset = codeOffset;
		}
		public char GetComponentSeparator()
		{
			return componentSeparator;
		}
		public char GetRepetitionSeparator()
		{
			return repetitionSeparator;
		}
		public int GetStartOffset()
		{
			return startOffset;
		}
		public int GetEndOffset()
		{
			return endOffset;
		}
		public int GetCodeLength()
		{
			return codeLength;
		}
		public int GetCodeOffset()
		{
			return codeOffset;
		}
		private char componentSeparator;
		private char repetitionSeparator;
		private int startOffset;
		private int endOffset;
        private int codeLength;
        private int codeOffset;
	}
}
