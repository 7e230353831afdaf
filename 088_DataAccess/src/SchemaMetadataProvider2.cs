namespace DataAccess
{
	/// <summary>The connection's type sizer (ProviderConnection.GetMetadataHelper): 087's DefaultMetadataAdapter over 088's ColumnSizing.</summary>
	internal sealed class SchemaMetadataProvider2 : DataTypeDescriptor
	{
		// 087's DefaultMetadataAdapter: the shared template of default result types is built without a connection
		static SchemaMetadataProvider2() { Default = new SchemaMetadataProvider2(null); }

		public SchemaMetadataProvider2(ProviderConnection connection) : base(connection)
		{
		}

		// 087's DefaultMetadataAdapter.ComputeSize: the display size of a column of the type and size
		public override int CreateType(int dataType, int size, bool option) { return ColumnSizing.q(dataType, size); }

		// 087's DefaultMetadataAdapter.GetDefaultPrecision: the precision of the type when no size is given
		protected internal override int GetDefaultPrecision(int dataType) { return ColumnSizing.q(dataType, -1); }

		protected internal override int GetDefaultScale(int dataType) { return ColumnSizing.GetDefaultScale(dataType); }
	}
}
