namespace DataAccess
{
	internal partial class TextBuffer2
	{
		public TextBuffer2()
		{
		}

		/// <summary>An empty buffer with room for so many characters.</summary>
		public TextBuffer2(int capacity)
		{
			text.Capacity = capacity;
		}
	}
}
