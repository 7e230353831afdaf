using EvdeFen.Sql;

namespace DataAccess
{
	internal static partial class TypeNames
	{
		// 087's SqlMetadataHelpers.ComputeColumnSizes (ModFormula's result type): a type's size, precision and scale by the connection's DataTypeDescriptor
		public static int[] GetDefaultPrecisionAndScale(IDataConnection connection, int dataType, string columnSize, string precision, string scale, bool isKey)
		{
			DataTypeDescriptor descriptor = connection is ProviderConnection ? ((ProviderConnection)connection).GetDataTypeDescriptor() : DataTypeDescriptor.Default;
			ResultDataType type = descriptor.ResolveDescriptorWithOptions(dataType, columnSize, precision, scale, isKey);
			return new int[] { type.ColumnSize, type.Precision, type.Scale };
		}

		// 087's SqlMetadataHelpers.ParseColumnInfos (ProviderConnection's API call columns of sys_extensionColumns.rsd), in
		// RelationalDataAccess.AddColumns' names: the OUTPUT, DATA and INPUT rows of a script as columns
		public static ColumnInfoCollection LZ(ItemList2<ConnectionProperties2> rows, ProviderConnection connection)
		{
			int ordinal = 0;
			ColumnInfoCollection columns = new ColumnInfoCollection();
			DataTypeDescriptor descriptor = connection.GetDataTypeDescriptor();
			for (int i = 0; i < rows.GetCount(); i++)
			{
				ConnectionProperties2 row = rows.GetItem(i);
				string type = row.Get("info:type").ToUpper();
				if (!type.Equals("OUTPUT") && !type.Equals("DATA") && !type.Equals("INPUT"))
				{
					continue;
				}
				string name = row.Get("info:name");
				string dataType = row.Get("info:datatype");
				if (StringUtil.IsNullOrEmpty(dataType))
				{
					dataType = "string";
				}
				string references = row.Get("info:references");
				bool isKey = StringUtil.ToBool(row.Get("info:iskey"), false);
				bool isReadOnly = StringUtil.ToBool(row.Get("info:isreadonly"), false);
				bool isNullable = StringUtil.ToBool(row.Get("info:isnullable"), !isKey);
				string description = row.Get("info:description");
				if (StringUtil.IsNullOrEmpty(description))
				{
					description = name;
				}
				int typeCode = ToDataType(dataType);
				ResultDataType sizes = descriptor.ResolveDescriptorWithOptions(typeCode, row.Get("info:columnsize"), row.Get("info:precision"), row.Get("info:scale"), isKey || !StringUtil.IsNullOrEmpty(references));
				if (connection.UseUpperCaseIdentifiers())
				{
					name = name.ToUpper();
				}
				ItemList2<string> extraInfo = new ItemList2<string>();
				if (type.Equals("INPUT"))
				{
					DataAccessBase.AddOrReplaceEntry(extraInfo, "IsPseudoColumn", "true");
				}
				foreach (string attribute in row.GetNames("info:*"))
				{
					int count = row.GetValueCount(attribute);
					string value = row.Get(attribute);
					for (int n = 1; count > 1 && n < count; n++)
					{
						value = (n == 1 ? row.GetValueAt(attribute, 0) : value) + "," + row.GetValueAt(attribute, n);
					}
					DataAccessBase.AddOrReplaceEntry(extraInfo, attribute, value);
				}
				foreach (string attribute in row.GetNames("other:*"))
				{
					DataAccessBase.AddOrReplaceEntry(extraInfo, attribute, row.Get(attribute));
				}
				string table = row.Get("other:table");
				if (StringUtil.IsNullOrEmpty(table) || table == "*")
				{
					table = "";
				}
				columns.f(new ColumnInfo(ordinal++, "", "", table, name, typeCode, ToProviderType(dataType), sizes.ColumnSize, sizes.Precision, sizes.Scale, false, isKey && isReadOnly, false, isNullable, isReadOnly, isKey, false, description, references, extraInfo));
			}
			return columns;
		}
	}
}
