namespace OAuthClient
{
	/// <summary>
	/// The base of the driver's small value holders (keys, proxy settings, channel states, packets): a copy of one is
	/// taken through Clone, a shallow copy unless the holder gives its own (ScpCommandHolder, ProxyCredentials).
	/// </summary>
	internal abstract class PgpOperationBase : System.ICloneable
	{
		public virtual object Clone()
		{
			return this.MemberwiseClone();
		}
	}
}
