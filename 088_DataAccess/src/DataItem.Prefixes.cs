namespace DataAccess
{
	partial class DataItem
	{
		// GetNamespacePrefixes: DataConnectionBase.GetLastResultInternal gives a "prefix:name" key its short name when the row declares the prefix
		// (087's AttributeItem.CreateReader, the keys of its namespaces, and 089's AdoConnection "prefixes" at the same place).
		public ObjectList GetNamespacePrefixes()
		{
			return namespaces == null ? new ObjectList() : new ObjectList(namespaces.Keys);
		}
	}
}
