/*
 * Provides the cursor, metadata and value conversion shared by result sets whose rows are held in
 * memory; subclasses supply GetCount, GetRawValue and SetSource. Initialize must run before
 * reading: it resolves each statement column to a ColumnInfo, attaches derived SqlColumnMeta to
 * the column, and builds the converters. GetValue reads a raw string at the current RowIndex and
 * converts it to the requested type. The exceptions are a value collection, which supplies columns
 * by name, and binary columns resolved through a pluggable IColumnResolver, whose results are
 * cached per row.
 */
using System;
using System.IO;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract class SqlResultSetBase : PagedResultSetBase
	{
		protected internal SqlStatement Statement;

		protected internal SqlTable Table;

		protected internal SqlCollection<SqlColumn> Columns;

		protected internal string[] ColumnNames = null;

		protected internal ColumnResolver MetaSource;

		/// <summary>
		/// Zero-based current row; -1 means before the first row, where reading values throws.
		/// </summary>
		protected internal int RowIndex;

		private int rowsAffected;

		private IColumnResolver binaryResolver;

		private DataStream openStream = null;

		/// <summary>
		/// Row whose binary values are held in cachedValues; the cache is replaced when GetRow
		/// differs.
		/// </summary>
		private int cachedRow;

		private int cachedColumn;

		/// <summary>
		/// Per-column binary cache: byte arrays, or DBNull.Value for a value that resolved to null.
		/// </summary>
		private object[] cachedValues;

		private DataRow2 valueCollection;

		public abstract override int GetCount();

		protected internal SqlResultSetBase(IDataContext context, SqlStatement statement)
            : base(context, null)
		{
			Statement = statement;
			if (statement != null)
			{
				Table = statement.GetTable();
				Columns = statement.GetColumns();
			}
			else
			{
				Table = null;
				Columns = null;
			}
			rowsAffected = -1;
			RowIndex = -1;
			cachedRow = -1;
			cachedColumn = -1;
			ColumnNames = null;
        }

		internal abstract void SetSource(object source);

		protected internal abstract string GetRawValue(int index);

		public virtual void Initialize(TypedHashtable<string, ColumnInfoCollection> tables)
		{
			if (MetaSource == null)
			{
				// A resolver set earlier through SetMetaSource is kept.
				MetaSource = new ColumnInfoResolver2(connection, Statement, tables, connection.GetBoolOptionFor(DbOptions.FlexibleSchema, false));
			}
			// Metadata is built before the converters, which GetValueCore indexes by column.
			BuildMetadata(Columns);
			BuildConverters();
        }

		public void SetRowsAffected(int count)
		{
			rowsAffected = count;
        }

		public void SetMetaSource(ColumnResolver source)
		{
			MetaSource = source;
        }

		public void SetValueCollection(DataRow2 values)
		{
			valueCollection = values;
			// Names are built only once, from the column metadata that BuildMetadata attaches.
			if (ColumnNames == null)
			{
				BuildColumnNames();
			}
        }

		public virtual object SaveState()
		{
			return null;
        }

		public virtual void RestoreState(object state)
		{
			// Subclasses call this after restoring their own state, so the cursor sits before the
			// first row and no binary values from the previous page are reused.
			RowIndex = -1;
			openStream = null;
			cachedRow = -1;
			cachedColumn = -1;
			cachedValues = null;
        }

		public override bool Previous()
		{
			if (RowIndex > 0)
			{
				RowIndex--;
				return true;
			}
			return false;
        }

		public override bool Next()
		{
			int count = this.GetCount();
			if (logger != null)
			{
				logger.Log(6, "[ |Q-Id]\t[SQL |ResSet] ", string.Concat(new object[] { "QueryRS.Cursor: ", RowIndex + 1, " of ", count }), "SQL ", "ResSet");
			}
			// Example: with 3 rows, RowIndex moves -1, 0, 1, 2 and the fourth call returns false.
			if (RowIndex < count - 1)
			{
				RowIndex++;
				return true;
			}
			return false;
        }

		public override bool Absolute(int index)
		{
			int count = this.GetCount();
			// Valid targets run from -1, before the first row, through count - 1.
			if (index >= -1 && index < count)
			{
				RowIndex = index;
				return true;
			}
			throw new ProviderException("QueryResultSet", ErrorFactory2.b("Index out of range: The index must be between 1 and {0}.", new object[] { 0, count }));
        }

		public override void Close()
		{
			Statement = null;
			Table = null;
			Columns = null;
			rowsAffected = -1;
			RowIndex = -1;
			valueCollection = null;
			MetaSource = null;
			ReleaseBinaryCache();
			base.Close();
        }

		public override object GetValue(int index)
		{
			// -99 asks for the column's own data type, and -1 for its own scale.
			return GetValueCore(index, -99, -1);
        }

		public override object GetValue(int index, int dataType)
		{
			return GetValueCore(index, dataType, -1);
        }

		public override int GetRowsAffected()
		{
			return rowsAffected;
        }

		public override int GetRow()
		{
			return RowIndex;
        }

		private void BuildColumnNames()
		{
			int count = Columns.Size();
			ColumnNames = new string[count];
			for (int i = 0; i < Columns.Size(); i++)
			{
				SqlColumnMeta meta = Columns.Get(i).GetMetadata();
				// Only columns with an extension type get a name. For the others the entry stays
				// null, and their values come from GetRawValue.
				if (!StringUtil2.ge(meta.ExtensionType))
				{
					ColumnNames[i] = meta.GetInfo().GetColumnName();
				}
			}
        }

		private void BuildMetadata(SqlCollection<SqlColumn> columnList)
		{
			int count = columnList == null ? 0 : columnList.Size();
			base.columns = new ColumnInfo[count];
			for (int i = 0; i < count; i++)
			{
				SqlColumn column = columnList.Get(i);
				ColumnInfo info = MetaSource.ResolveColumn(Table, column);
				if (info == null)
				{
					throw ErrorFactory2.d("", "The column '{0}' was not found.", new object[] { column.HasAlias() ? column.GetAlias() : column.GetColumnName() });
				}
				string tableName = info.GetTableName();
				string tableAlias;
				// When StringUtil2.ge holds for the table name, the column is recorded without a
				// table name or alias.
				if (StringUtil2.ge(tableName))
				{
					tableName = null;
					tableAlias = null;
				}
				else
				{
					SqlTable table = column.GetTable();
					if (table == null)
					{
						table = Statement.GetTable();
					}
					// The alias comes from the column's table or, without one, from the
					// statement's table, and falls back to the table name.
					tableAlias = table == null ? tableName : table.GetAlias();
				}
				base.columns[i] = MetaInfo.CreateFrom(i, tableName, tableAlias, info.GetColumnName(), column.GetAlias(), info);
				column.SetMetadata(CreateColumnMeta(column, base.columns[i]));
			}
        }

		private SqlColumnMeta CreateColumnMeta(SqlColumn column, ColumnInfo info)
		{
			SqlColumnMeta meta = new SqlColumnMeta(info);
			meta.OriginalName = meta.GetInfo().GetColumnName();
			string alias = column.GetAlias();
			if (StringUtil2.ge(meta.OriginalName))
			{
				meta.OriginalName = "";
			}
			if (StringUtil2.ge(alias))
			{
				alias = "";
			}
			alias = alias.ToLower();
			string extension = meta.GetInfo().GetExtraInfo("extension");
			if (!StringUtil2.ge(extension))
			{
				meta.ExtensionType = extension;
			}
			string tableName = meta.GetInfo().GetTableName();
			if (StringUtil2.ge(tableName) && Table != null)
			{
				tableName = Table.GetName();
			}
			// With the UseInternalName option, a table whose name does not start with sys_ takes
			// the internalcolumnname extra info as OriginalName.
			if (connection != null && !StringUtil2.ge(tableName) && connection.GetBoolOptionFor(DbOptions.UseInternalName, false) && !tableName.ToLower().StartsWith("sys_"))
			{
				string internalName = info.GetExtraInfo("internalcolumnname");
				if (!StringUtil2.ge(internalName))
				{
					meta.OriginalName = internalName;
				}
			}
			// Later rules override earlier ones. Any column other than SqlGeneralColumn uses its
			// lowercased alias, and under SourceResolvesAliases so does an aliased column on a
			// non-system table. Example: a general column Price aliased P gives OriginalName p
			// under that option.
			if (!(column is SqlGeneralColumn))
			{
				meta.OriginalName = alias;
			}
			if (connection.GetBoolOptionFor(DbOptions.SourceResolvesAliases, false) && Table != null && !SqlMetadataHelpers.IsKnownSystemTable(Table.GetName()) && column.HasAlias())
			{
				meta.OriginalName = alias;
			}
			return meta;
        }

		private object GetValueCore(int index, int dataType, int scale)
		{
			if (RowIndex == -1)
			{
				throw new ProviderException("CBaseResultSet", ErrorFactory2.b("You must iterate through the result set and check for the next row before reading from it.", Array.Empty<object>()));
			}
			ColumnInfo info = null;
			if (dataType == -99)
			{
				info = base.columns[index];
				dataType = info.GetDataType();
			}
			// For codes 7, 8 and 15, an unspecified scale is read from the column metadata.
			if (dataType == 7 || dataType == 8 || dataType == 15)
			{
				if (scale == -1)
				{
					if (info == null)
					{
						info = base.columns[index];
					}
					scale = info.GetScale();
				}
			}
			string raw;
			// A column named in ColumnNames is read from the value collection as is, without
			// conversion.
			if (ColumnNames != null)
			{
				string name = ColumnNames[index];
				if (!StringUtil2.ge(name))
				{
					return valueCollection.UM(name);
				}
			}
			raw = this.GetRawValue(index);
			if (info == null)
			{
				info = base.columns[index];
			}
			// Binary resolution applies only when both the requested and the declared type are 1,
			// the binary subtype is 3, and the BinaryDataOperation option names a resolver type.
			if (dataType == 1 && info.GetDataType() == 1 && info.GetBinaryDataType() == 3)
			{
				IColumnResolver resolver = GetBinaryResolver();
				if (resolver != null)
				{
					return ReadBinaryValue(resolver, info, index, raw);
				}
			}
			try
			{
				return converters[index].Cx(raw, dataType, scale);
			}
			catch (Exception ex)
			{
				TextBuilder message = new TextBuilder();
				// With hideCustomerData set, the message leaves out the raw value and the original
				// exception text.
				if (hideCustomerData)
				{
					message.oS("Error obtaining value for column '" + info.GetColumnName() + "'. ");
				}
				else
				{
					message.oS("Error obtaining value '" + raw + "' for column '" + info.GetColumnName() + "'. ");
				}
				message.oS("Failed to convert  to datatype: '" + SqlMetadataHelpers.CodeToTypeName(dataType) + "'. The original datatype of the column is: '" + SqlMetadataHelpers.CodeToTypeName(info.GetDataType()) + "'.");
				if (!hideCustomerData)
				{
					message.oS(" Original Exception: " + StringUtil2.QA(ex));
				}
				// When IsColumnSelected(dataType) holds, the failure is logged and the column
				// reads as null instead of throwing.
				if (IsColumnSelected(dataType))
				{
					if (logger != null)
					{
						logger.Log(0, "[ |Q-Id]\t[SQL |Transc] ", message.ToString(), "SQL ", "Transc");
					}
					return null;
				}
				if (hideCustomerData)
				{
					throw new ProviderException("", message.ToString());
				}
				throw new ProviderException("", message.ToString(), ex);
			}
        }

		private object ReadBinaryValue(IColumnResolver resolver, ColumnInfo info, int index, string raw)
		{
			object value = null;
			// The cache is reset when the row changes. A hit returns the cached bytes, or null for
			// a DBNull marker.
			if (cachedValues == null || cachedRow != GetRow())
			{
				cachedValues = new object[GetColumnCount()];
			}
			else
			{
				value = cachedValues[index];
				if (value is byte[])
				{
					return value;
				}
				if (value == DBNull.Value)
				{
					return null;
				}
			}
			// The raw string is passed to the resolver as the Value entry of a new session row;
			// resolution happens only on a ProviderConnection2.
			DataRow2 row = SessionFactory.CreateSession();
			row.pU("Value", raw);
			if (connection is ProviderConnection2)
			{
				value = resolver.ResolveColumn((ProviderConnection2)connection, info, row);
			}
			cachedRow = GetRow();
			cachedColumn = index;
			if (value != null)
			{
				MemoryStream buffer = new MemoryStream();
				DataStream stream = (DataStream)value;
				byte[] chunk = new byte[1024];
				// Copies the resolved stream in 1024-byte chunks until stream.a returns zero or
				// less, then calls lI on it.
				while (true)
				{
					int read = stream.a(chunk, 0, 1024);
					if (read <= 0)
					{
						break;
					}
					buffer.Write(chunk, 0, read);
				}
				stream.lI();
				value = buffer.ToArray();
			}
			// DBNull.Value records a null result, so the next read of this cell skips the
			// resolver.
			cachedValues[index] = value == null ? DBNull.Value : value;
			return value;
        }

		private void ReleaseBinaryCache()
		{
			if (openStream != null)
			{
				// Errors from closing the stream are ignored, and the binary cache is cleared
				// either way.
				try
				{
					openStream.lI();
				}
				catch (Exception)
				{
				}
				finally
				{
					openStream = null;
				}
			}
			cachedRow = -1;
			cachedColumn = -1;
			cachedValues = null;
        }

		private IColumnResolver GetBinaryResolver()
		{
			// Created once from the Type held in the BinaryDataOperation option. While the option
			// is absent this returns null, and the option is checked again on each call.
			if (binaryResolver == null)
			{
				object type = connection.GetDbOption(DbOptions.BinaryDataOperation);
				if (type != null)
				{
					binaryResolver = (IColumnResolver)Activator.CreateInstance((Type)type);
				}
			}
			return binaryResolver;
        }
	}
}
