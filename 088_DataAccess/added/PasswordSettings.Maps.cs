namespace DataAccess
{
	/// <summary>PasswordSettings' settings under the name of its base EmptyBytes, one line.</summary>
	internal partial class PasswordSettings
	{
		protected internal override string Qj(SettingRequest request) => GetSetOption(request);
	}
}
