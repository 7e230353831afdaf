using System;

namespace SqlFunctions
{
	/// <summary> A text buffer that returns its contents as a string.
	/// </summary>
	internal class TextBuffer
	{
        private TextBuilder buffer = new TextBuilder();
        public override System.String ToString()
		{
			return buffer.ToString();
		}
	}
}
