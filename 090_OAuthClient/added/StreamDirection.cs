namespace OAuthClient
{
	/// <summary>The way a data stream is made from an object (StreamSourceFactory's CreateFromStream/CreateSinkFromObject): read from it, written to it, or held in memory.</summary>
	internal enum StreamDirection
	{
		Read,
		Write,
		Memory
	}
}
