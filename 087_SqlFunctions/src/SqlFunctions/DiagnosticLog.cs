/*
 * Sends a diagnostic message to the console when echoing is on and to the sink when one is set,
 * with the arguments rendered by FormatArguments.
 */
using System;

namespace SqlFunctions
{

	internal class DiagnosticLog
	{

		private static DiagnosticSink sink;

		private static bool echoToConsole;

		public static void Log(string message, object[] args)
		{
			if (DiagnosticLog.echoToConsole)
			{
				System.Console.Out.WriteLine(string.Format("{0,-30}, {1}", message, DiagnosticLog.FormatArguments(args)));
			}
			if (DiagnosticLog.sink != null)
			{
				DiagnosticLog.sink.Write(message, args);
			}
		}

		/// <summary>
		/// A null array gives "null" and an empty array gives "[]". The loop exits right after the
		/// last element, so ", " appears only between elements.
		/// </summary>
		public static string FormatArguments(object[] args)
		{
			if (args == null)
			{
				return "null";
			}
			int last = args.Length - 1;
			if (last == -1)
			{
				return "[]";
			}
			TextBuilder builder = new TextBuilder();
			builder.oS('[');
			int i = 0;
			while (true)
			{
				builder.oS(args[i]);
				if (i == last)
				{
					break;
				}
				builder.oS(", ");
				i++;
			}
			return builder.oS(']').ToString();
		}
	}
}
