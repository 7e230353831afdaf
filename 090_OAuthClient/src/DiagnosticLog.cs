using System;

namespace OAuthClient
{
	/// <summary>
	/// For debugging.
	/// </summary>
	internal class DiagnosticLog
	{ 
		/// <summary>
		/// Both fields are static and shared by all callers. With their default values, Write
		/// produces no output.
		/// </summary>
		private static kD sink;
		private static bool writeToConsole;

		/// <summary>
		/// Write a debug message with its arguments.
		/// </summary>
		/// <param name="message">Message</param>
		/// <param name="args">Arguments</param>
		public static void Write(string message, object[] args)
		{
			if (writeToConsole)
			{
				System.Console.Out.WriteLine(string.Format("%1$-30s, %2$s", message, FormatArguments(args)));
			}
			if (sink != null)
			{
				sink.c(message, args);
			}
		}

		/// <summary>
		/// Return the object array string with brackets.
		/// </summary>
		/// <param name="p"></param>
		/// <returns>String with brackets</returns>
		public static string FormatArguments(object[] p)
		{
			// Null gives "null" and an empty array gives "[]". Otherwise the elements are
			// comma-separated, for example {1, 2, 3} gives "[1, 2, 3]".
			if (p == null)
			{
				return "null";
			}
			// x2 is the last index. The loop returns right after appending it, so no trailing
			// separator is written.
			int x2 = p.Length - 1;
			if (x2 == -1)
			{
				return "[]";
			}
			TextBuilder2 bdr = new TextBuilder2();
			bdr.nwd('[');
			int i = 0;
			while (true)
			{
				bdr.nwd(p[i]);
				if (i == x2)
				{
					return bdr.nwd(']').ToString();
				}
				bdr.nwd(", ");
				i++;
			}
		}
	}
}
