namespace OAuthClient
{
	/// <summary>
	/// Empty type.
	/// </summary>
	internal class EmptyMarkerTwo
	{
	} //class EmptyMarkerTwo
}
