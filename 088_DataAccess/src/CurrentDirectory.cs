/*
 * Formatter that ignores both its values and its parameters and returns the process's current
 * working directory from Directory.GetCurrentDirectory.
 */
namespace DataAccess{
using System.IO;

	internal class CurrentDirectory:IFormatter{
		public string GetHelp() {
			return "<mirorel:info title='[rss:attr | getcwd()]' desc='Returns the current working directory.'><ns prefix='Path'           name='http://www.formatters.example/formatters/path' /><output desc='The current working directory.'/></mirorel:info>";
		}

		public string Evaluate(string[] val, string[] pars) {
			try {
				return Directory.GetCurrentDirectory();
			}
			catch (IOException ex) {
				throw new ProviderException(StringUtil.iH(this), "Could not get current directory: " + StringUtil.sw(ex));
			}
		}
	}
}
