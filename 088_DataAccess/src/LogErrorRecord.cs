/*
 * ProviderException built from a message, the StringUtil.sw text of an error, and that error.
 */
namespace DataAccess
{
	internal class LogErrorRecord : ProviderException
	{
		public LogErrorRecord(string message, System.Exception error) : base(message, StringUtil.sw(error), error)
		{
		}
	}
}
