/*
 * Static trace output: Trace writes to the console when consoleEnabled is set and forwards the
 * text and arguments to the executor when one is set. Both start off, so by default a call does
 * nothing.
 */
using System;
using EvdeFen.Sql;

#pragma warning disable 0168

namespace DataAccess
{
	internal partial class TraceLog
	{
		private static ISqlExecutor executor = null;
		private static bool consoleEnabled = false;

		public static void Trace(string paramString, object[] paramArrayOfObject)
		{
			if (consoleEnabled)
			{
				System.Console.Out.WriteLine(string.Format("%1$-30s, %2$s", paramString, FormatArguments(paramArrayOfObject)));
			}
			if (executor != null)
			{
				executor.ExecuteFormat(paramString, paramArrayOfObject);
			}
		}

		public static string FormatArguments(object[] paramArrayOfObject)
		{
			if (paramArrayOfObject == null)
			{
				return "null";
			}
			// i is the last index. A null array gives "null", an empty array "[]", and {1, "x"}
			// gives "[1, x]", with the comma placed only between items.
			int i = paramArrayOfObject.Length - 1;
			if (i == -1)
			{
				return "[]";
			}
			TextBuffer localTextBuffer = new TextBuffer();

			localTextBuffer.Append('[');
			for (int j = 0;; j++)
			{
				localTextBuffer.Append(paramArrayOfObject[j]);
				if (j == i)
				{
					return localTextBuffer.Append(']').ToString();
				}
				localTextBuffer.Append(", ");
			}
		}
	}
}
