namespace DataAccess
{
	/// <summary>XmlTextParser's settings and error event under the names of its base, one line each.</summary>
	internal partial class XmlTextParser
	{
		protected internal override string Qj(SettingRequest request) => ReadProperty(request);
		public override void yv(int code, string message) => RaiseError(code, message);
	}
}
