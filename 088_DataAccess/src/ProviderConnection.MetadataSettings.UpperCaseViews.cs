namespace DataAccess
{
	partial class ProviderConnection
	{
		protected internal sealed partial class MetadataSettings
		{
			// ViewMetadataSourceBase upper-cases the view's names where g is true, as ProviderConnection does under upperCaseIdentifiers.
			public bool g => upperCaseIdentifiers;
		}
	}
}
