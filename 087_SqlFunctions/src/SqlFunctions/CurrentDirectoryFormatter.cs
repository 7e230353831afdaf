/*
 * Reports the process's current working directory through the TableLoader entry point. The
 * explicit interface method and the public Evaluate both forward to GetCurrentDirectoryPath, which
 * ignores its values and arguments.
 */
using System.IO;
 

namespace SqlFunctions
{
	class CurrentDirectoryFormatter : TableLoader
	{
		string TableLoader.Evaluate(string[] values, string[] parameters) { return GetCurrentDirectoryPath(values, parameters); }

		#region Member Functions (3)
		public string DescribeCurrentDirectory()
		{
			return "<mirorel:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'>"
				+ "<ns prefix='Path'           name='http://formatters.example/formatters/path' />"
				+ "<output desc='The current working directory.'/>"
				+ "</mirorel:info>";
		}
		public string Evaluate(string[] values, string[] args) { return GetCurrentDirectoryPath(values, args); }
		public  string GetCurrentDirectoryPath(string[] values, string[] args)
		{
			try
			{
				return System.IO.Directory.GetCurrentDirectory();
			}
			catch (IOException ex)
			{
				// Only IOException is turned into a ProviderException carrying the formatter name;
				// other exception types propagate unchanged.
				throw new ProviderException(StringUtil2.GetFormatterName(this), "Could not get current directory: " + StringUtil2.GetExceptionMessage(ex));
			}
		}
		#endregion
	}
}
