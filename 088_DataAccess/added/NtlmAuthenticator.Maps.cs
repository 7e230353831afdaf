namespace DataAccess
{
	/// <summary>NtlmAuthenticator's settings under the name of its base EmptyBytes, one line.</summary>
	internal partial class NtlmAuthenticator
	{
		protected internal override string Qj(SettingRequest request) => HandleOption(request);
	}
}
