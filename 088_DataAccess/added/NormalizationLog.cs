namespace DataAccess
{
	/// <summary>
	/// The normalization chain's checks (src/NormalizationPipeline.cs): S switches the trace of each rule's output on the console (no caller
	/// turns it on); g tells an error after which the chain stops: a ProviderException other than "Normalization No
	/// Support Exception" (the ambiguous column and table errors among them), as 087's Normalizer.IsAmbiguityError
	/// decides. The column aliasing x (ColumnOrderingModifier) is in added/NormalizationLog.Columns.cs.
	/// </summary>
	internal static partial class NormalizationLog
	{
		public static bool S;

		public static bool g(System.Exception error)
		{
			ProviderException provider = error as ProviderException;
			return provider != null && provider.GetErrorCode() != "Normalization No Support Exception";
		}
	}
}
