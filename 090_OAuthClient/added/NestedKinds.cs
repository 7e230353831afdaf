namespace OAuthClient
{
	internal partial class WriteMutation
	{
		/// <summary>What a row change does to a file (DelimitedFileProcessor, the delimited and fixed-width encoders).</summary>
		internal enum MutationType
		{
			Insert,
			Update,
			Delete
		}
	}
}
