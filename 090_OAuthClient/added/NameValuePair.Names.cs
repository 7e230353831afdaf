namespace OAuthClient
{
	/// <summary>The short name under which the query-string builders read a pair's value.</summary>
	internal partial class NameValuePair
	{
		internal string h { get { return this.value; } set { this.value = value; } }
	}
}
