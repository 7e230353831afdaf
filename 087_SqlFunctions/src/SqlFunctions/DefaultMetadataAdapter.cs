namespace SqlFunctions
{
	/// <summary>The type descriptor of a connection that names no other (ProviderConnection2.GetMetadataAdapter): the result
	/// types' sizes from the connection's properties (DataTypeDescriptor), the precision, scale and display size of a type
	/// from DataTypeSizing's defaults.</summary>
	internal sealed class DefaultMetadataAdapter : DataTypeDescriptor
	{
		// The shared default result types (DataTypeDescriptor.Defaults): a descriptor built without a connection holds them.
		static DefaultMetadataAdapter() { Defaults = new DefaultMetadataAdapter(null); }

		public DefaultMetadataAdapter(ProviderConnection2 connection) : base(connection)
		{
		}

		/// <summary>The display size of a column of the type and size (the TableColumns collection's display size; the third
		/// argument, the column being a key, changes nothing here: no caller or twin says what it would change).</summary>
		public override int ComputeSize(int type, int length, bool flag)
		{
			return DataTypeSizing.GetDisplaySize(type, length);
		}

		/// <summary>The precision of the type when no size is given (255 for text).</summary>
		protected internal override int GetDefaultPrecision(int type)
		{
			return DataTypeSizing.GetPrecision(type, -1);
		}

		protected internal override int GetDefaultScale(int type)
		{
			return DataTypeSizing.GetDefaultScale(type);
		}
	}
}
