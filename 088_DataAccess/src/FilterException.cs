namespace DataAccess
{
	internal partial class FilterException
	{
		// DataAccess.PoolAndErrors takes the matched filter error's code for the new FilterException(code, message): ProviderException.GetErrorCode.
		public string D() => GetErrorCode();
	}
}
