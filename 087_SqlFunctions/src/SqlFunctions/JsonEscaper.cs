using System;

namespace SqlFunctions
{
	/// <summary> Utility methods for working with JSON.
	/// 
	/// </summary>
	internal sealed class JsonEscaper
	{
		/// <summary>
		/// Null text is returned as null rather than as an empty string.
		/// </summary>
		public static String Escape(String text)
		{
			if(text == null)
				return text;
			TextBuilder output= new TextBuilder(text.Length);
			EscapeInto(text, output);
			return output.ToString();
		}

		/// <summary> Escape quotes, \, /, \r, \n, \b, \f and \t,
		/// without adding beginning and ending double quotes.
		/// </summary>
		/// <param name="text">The string to escape.</param>
		/// <param name="output">The builder that receives the escaped text.</param>
		public static void EscapeInto(String text, TextBuilder output)
		{
			if(text == null || output == null)
				return ;
			
			// Each character is checked separately; control characters other than \b, \f, \n, \r
			// and \t are copied unescaped.
			for(var index = 0;index < text.Length;index += 1)
			{
				var ch = text[index];
				if(ch == '"')
				{
					output.oS("\\\"");
				}
				else if(ch == '\n')
				{
					output.oS("\\n");
				}
				else if(ch == '\r')
				{
					output.oS("\\r");
				}
				else if(ch == '\t')
				{
					output.oS("\\t");
				}
				else if(ch == '\b')
				{
					// \b
					output.oS("\\b");
				}
				else if(ch == '\f')
				{
					// \f
					output.oS("\\f");
				}
				else if(ch == '/')
				{
					// The forward slash is escaped too, which JSON allows though does not require.
					output.oS("\\/");
				}
				else if(ch == '\\')
				{
					output.oS("\\\\");
				}
				else
				{
					output.oS(ch);
				}
			}
		}
	}
}
