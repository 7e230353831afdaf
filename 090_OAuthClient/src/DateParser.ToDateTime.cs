namespace OAuthClient
{
	/// <summary>DateParser's name for its time as a DateTime (ManagedIdentityTokenOperation reads an App Service token's expiry with it): EA.</summary>
	public partial class DateParser
	{
		public System.DateTime ToDateTime() { return this.EA(); }
	}
}
