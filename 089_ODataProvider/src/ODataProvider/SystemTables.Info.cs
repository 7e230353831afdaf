/*
 * Defines seven metadata system tables: function parameters, indexes, connection properties, table
 * types, SQL capability info, query statistics and replication sync status. Each derives from
 * SystemTable and works in two steps. Initialize fills a Columns array whose slots are fixed by
 * the class's static index constants, then calls base.Initialize. QueryRows reads filter values
 * from the incoming query and fetches the data. Most tables fetch from the ODataConnection2
 * reached through the MetadataConnection, while QueryStatsTable reads CacheKeyStore and
 * SyncStatusTable also reads StatusTable. Most rows are ObjectLists wrapped in RowDescriptor,
 * ODataEntryDocument and ODataEntryReader; SyncStatusTable builds its rows through
 * DefaultSourceFactory instead.
 */
using System;
using System.Data;

namespace ODataProvider
{
	#region Class FunctionParametersTable
	/// <summary>Exposes the procedure parameters of the OData service.</summary>
	internal sealed class FunctionParametersTable : SystemTable {
		/// <summary>Identifies the CatalogName column.</summary>
		public static readonly int	CatalogColumn			= 0;
		/// <summary>Identifies the SchemaName column.</summary>
		public static readonly int	SchemaColumn			= 1;
		/// <summary>Identifies the FunctionName column.</summary>
		public static readonly int	FunctionNameColumn		= 2;
		/// <summary>Identifies the ColumnName column.</summary>
		public static readonly int	ParameterNameColumn		= 3;
		/// <summary>Identifies the ColumnType column.</summary>
		public static readonly int	ParameterTypeColumn		= 4;
		/// <summary>Identifies the DataType column.</summary>
		public static readonly int	DataTypeColumn			= 5;
		/// <summary>Identifies the DataTypeName column.</summary>
		public static readonly int	DataTypeNameColumn		= 6;
		/// <summary>Identifies the NumericPrecision column.</summary>
		public static readonly int	PrecisionColumn			= 7;
		/// <summary>Identifies the Length column.</summary>
		public static readonly int	LengthColumn			= 8;
		/// <summary>Identifies the NumericScale column.</summary>
		public static readonly int	ScaleColumn				= 9;
		/// <summary>Identifies the IsNullable column.</summary>
		public static readonly int	NullableColumn			= 10;
		/// <summary>Identifies the Description column.</summary>
		public static readonly int	DescriptionColumn		= 11;
		/// <summary>Identifies the Ordinal column.</summary>
		public static readonly int	OrdinalColumn			= 12;
		/// <summary>Identifies the SpecificName column.</summary>
		public static readonly int	SpecificNameColumn		= 13;
		/// <summary>Initializes a new instance of this table.</summary>
		public FunctionParametersTable(): base("sys_functionparameters") {
		}
		/// <summary>Prepare this instance.</summary>
		public override void Initialize() {
			// The 14 fixed columns take slots 0 to 13. Any custom columns start at this offset, so
			// it must equal the number of fixed index constants declared above.
			ColumnOffset		= 14;
			// Unlike the other tables here, this one accepts custom column definitions, loaded
			// from the customized procedure parameters option.
			ColumnDefinitions	= this.LoadCustomColumns(EvdeFen.Sql.DbOptions.CustomizedProcedureParameters);

			// The array is sized for fixed plus custom columns. With 3 custom definitions it holds
			// 14 + 3 = 17 slots. Only slots 0 to 13 are assigned below, and nothing in this method
			// fills the higher slots.
			this.Columns	= new EvdeFen.Sql.ColumnInfo[ColumnOffset + ColumnDefinitions.Length];

			// Each slot is indexed by its own constant and receives that same constant as the
			// column's index. Changing a constant therefore moves both the slot and the column's
			// reported position.
			this.Columns[CatalogColumn]			= this.CreateStringColumn(CatalogColumn, "CatalogName", 255);
			this.Columns[SchemaColumn]			= this.CreateStringColumn(SchemaColumn, "SchemaName", 255);
			this.Columns[FunctionNameColumn]	= this.CreateStringColumn(FunctionNameColumn, "FunctionName", 512);
			this.Columns[ParameterNameColumn]	= this.CreateStringColumn(ParameterNameColumn, "ColumnName", 512);
			this.Columns[ParameterTypeColumn]	= this.CreateIntColumn(ParameterTypeColumn, "ColumnType");
			this.Columns[DataTypeColumn]		= this.CreateIntColumn(DataTypeColumn, "DataType");
			this.Columns[DataTypeNameColumn]	= this.CreateStringColumn(DataTypeNameColumn, "DataTypeName", 32);
			this.Columns[PrecisionColumn]		= this.CreateIntColumn(PrecisionColumn, "NumericPrecision");
			this.Columns[LengthColumn]			= this.CreateIntColumn(LengthColumn, "Length");
			this.Columns[ScaleColumn]			= this.CreateIntColumn(ScaleColumn, "NumericScale");
			this.Columns[NullableColumn]		= this.CreateBitColumn(NullableColumn, "IsNullable");
			this.Columns[DescriptionColumn]		= this.CreateStringColumn(DescriptionColumn, "Description", 512);
			this.Columns[OrdinalColumn]			= this.CreateIntColumn(OrdinalColumn, "Ordinal");
			this.Columns[SpecificNameColumn]	= this.CreateStringColumn(SpecificNameColumn, "SpecificName", 255);
			// base.Initialize runs last, after every fixed slot is set, so the base class sees a
			// filled Columns array.
			base.Initialize();
		}
		/// <summary>Return a table containing the requested results.</summary>
		/// <param name="dataAccess">The data access engine.</param>
		/// <param name="query">The query to process.</param>
		/// <param name="parameters">The parameters for the query.</param>
		/// <returns>A vector containing the matching rows.</returns>
		public override ItemList2<DataRow2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.QueryParameterCollection parameters) {
			// The cast chain requires dataAccess to be a MetadataConnection whose connection is an
			// ODataConnection2. Any other type throws InvalidCastException before any filtering
			// happens.
			ODataConnection2	connection		= (ODataConnection2)((MetadataConnection)dataAccess).GetConnection();
			string				catalog			= this.GetFilterValue(query, "CatalogName", parameters);
			string				schema			= this.GetFilterValue(query, "SchemaName", parameters);
			// Catalog, schema and function filters are passed straight to the parameter lookup. A
			// filter that is absent from the query reaches it as whatever GetFilterValue returns
			// for a missing column.
			string				procedure		= this.GetFilterValue(query, "FunctionName", parameters);
			// The ColumnName filter is not sent to the server. It is applied per parameter in the
			// loop below, either as a pattern or as an exact value.
			SystemTable.FilterValues	constraints		= this.GetFilterValues(query, "ColumnName", parameters);
			// The IsOdbcTypeCode filter is read as a boolean through Tx, with false as the
			// fallback. It only switches how the DataType column is filled.
			bool				odbcType		= StringUtil.Tx(this.GetFilterValue(query, "IsOdbcTypeCode", parameters), false);
			// These flags are built here and handed to GetFunctionParameterInfos unchanged. This
			// method does not read them afterwards.
			KeyFlags			options			= new KeyFlags();

			options.IsQueued		= true;
			options.IsRetryable		= false;
			options.IsTransient		= true;

			EvdeFen.Sql.SpParameterInfo[] spParameters	= null;
			try {
				// spParameters stays null if the call throws, so the null check below covers both
				// a failed lookup and a lookup that returned null.
				spParameters		= connection.GetFunctionParameterInfos(catalog, schema, procedure, options);
			} catch (Exception ex) {
				// An exception is rethrown only when ShouldSuppressError returns true. For any
				// other exception the catch block ends quietly and the method returns an empty
				// list.
				if (this.ShouldSuppressError(dataAccess, ex))
					throw;
			}
			// An empty but non-null array also yields an empty list, through the loop below
			// running zero times.
			if (spParameters == null)
				return new ItemList2<DataRow2>();

			// Rows are added in the order the connection returned the parameters. Parameters
			// rejected by the name filter are skipped, with no placeholder row.
			ItemList2<DataRow2>	rtnRows			= new ItemList2<DataRow2>();
			for (int i = 0; i < spParameters.Length; i++) {
				EvdeFen.Sql.SpParameterInfo	info	= spParameters[i];
				// The ObjectList is created at the full Columns.Length, custom slots included, so
				// that RowDescriptor sees one entry per column. S is called with that same length
				// before any K call.
				ObjectList					value	= new ObjectList(this.Columns.Length);
				value.S(this.Columns.Length);
				// Pattern takes precedence: when both Pattern and Value are set, only II against
				// the pattern decides. Value is consulted only when Pattern is null, and with
				// neither set every parameter is kept.
				if (constraints.Pattern != null) {
					if (!StringUtil.II(constraints.Pattern, info.GetParameterName()))
						continue;
				} else if (constraints.Value != null) {
					// The exact-value test passes the filter value and the parameter name to TL,
					// and a false result drops the parameter.
					if (!StringUtil.TL(constraints.Value, info.GetParameterName()))
						continue;
				}
				value.K(FunctionParametersTable.CatalogColumn, info.GetCatalogName());
				value.K(FunctionParametersTable.SchemaColumn, info.GetSchemaName());
				value.K(FunctionParametersTable.FunctionNameColumn, info.GetProcedureName());
				value.K(FunctionParametersTable.ParameterNameColumn, info.GetParameterName());
				// Numeric results are turned into strings with "" + ..., so every value reaches
				// the row as text. The parameter type first goes through MapToDisplayType.
				value.K(FunctionParametersTable.ParameterTypeColumn, "" + MapToDisplayType(info.GetParamType()));
				// When IsOdbcTypeCode is true the data type goes through MapToJdbcType; otherwise
				// the raw value from GetDataType is stored.
				value.K(FunctionParametersTable.DataTypeColumn, "" + (odbcType ? MapToJdbcType(info.GetDataType()) : info.GetDataType()));
				value.K(FunctionParametersTable.DataTypeNameColumn, info.GetDataTypeName());
				value.K(FunctionParametersTable.PrecisionColumn, "" + info.GetPrecision());
				value.K(FunctionParametersTable.LengthColumn, "" + info.GetColumnSize());
				value.K(FunctionParametersTable.ScaleColumn, "" + info.GetScale());
				value.K(FunctionParametersTable.NullableColumn, "" + info.GetIsNullable());
				value.K(FunctionParametersTable.DescriptionColumn, info.GetDescription());
				value.K(FunctionParametersTable.OrdinalColumn, "" + info.GetOrdinal());
				value.K(FunctionParametersTable.SpecificNameColumn, info.GetSpecificName());
				// ApplyExtraInfo runs after all fixed columns are set, so it receives the finished
				// fixed values along with the parameter info.
				ApplyExtraInfo(value, info);
				// The same wrapping pattern appears in every table here. The descriptor pairs this
				// table's ColumnIndex with the value list, and the reader is built with true as
				// its second argument.
				DataRow2	item	= new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, value, null)), true);
				rtnRows.Add(item);
			}
			return rtnRows;
		}
	}
	#endregion
	
	#region Class IndexesTable
	/// <summary>Exposes the indexes of the OData service.</summary>
	internal sealed class IndexesTable : SystemTable {
		/// <summary>Identifies the CatalogName column.</summary>
		public static readonly int CatalogColumn			= 0;
		/// <summary>Identifies the SchemaName column.</summary>
		public static readonly int SchemaColumn				= 1;
		/// <summary>Identifies the TableName column.</summary>
		public static readonly int TableNameColumn			= 2;
		/// <summary>Identifies the IndexName column.</summary>
		public static readonly int IndexNameColumn			= 3;
		/// <summary>Identifies the ColumnName column.</summary>
		public static readonly int ColumnNameColumn			= 4;
		/// <summary>Identifies the IsUnique column.</summary>
		public static readonly int UniqueColumn				= 5;
		/// <summary>Identifies the IsPrimary column.</summary>
		public static readonly int PrimaryColumn			= 6;
		/// <summary>Identifies the Type column.</summary>
		public static readonly int IndexTypeColumn			= 7;
		/// <summary>Identifies the SortOrder column.</summary>
		public static readonly int SortOrderColumn			= 8;
		/// <summary>Identifies the Ordinal_Position column.</summary>
		public static readonly int OrdinalPositionColumn	= 9;
		/// <summary>Initializes a new instance of this table.</summary>
		public IndexesTable(): base("sys_indexes") {
		}
		/// <summary>Prepare this instance.</summary>
		public override void Initialize() {
			// Ten fixed columns and no custom definitions, so Columns is exactly 10 slots and the
			// offset matches the number of index constants.
			ColumnOffset		= 10;
			ColumnDefinitions	= new ColumnDefinition[0];

			Columns	= new EvdeFen.Sql.ColumnInfo[ColumnOffset + ColumnDefinitions.Length];

			Columns[CatalogColumn] = CreateStringColumn(CatalogColumn, "CatalogName", 255);
			Columns[SchemaColumn] = CreateStringColumn(SchemaColumn, "SchemaName", 255);
			Columns[TableNameColumn] = CreateStringColumn(TableNameColumn, "TableName", 512);
			Columns[IndexNameColumn] = CreateStringColumn(IndexNameColumn, "IndexName", 255);
			Columns[ColumnNameColumn] = CreateStringColumn(ColumnNameColumn, "ColumnName", 255);
			Columns[UniqueColumn] = CreateBitColumn(UniqueColumn, "IsUnique");
			Columns[PrimaryColumn] = CreateBitColumn(PrimaryColumn, "IsPrimary");
			// Type and Ordinal_Position are small-int columns, while the parameter table uses int
			// columns for its numeric fields.
			Columns[IndexTypeColumn] = CreateSmallIntColumn(IndexTypeColumn, "Type");
			Columns[SortOrderColumn] = CreateStringColumn(SortOrderColumn, "SortOrder", 255);
			Columns[OrdinalPositionColumn] = CreateSmallIntColumn(OrdinalPositionColumn, "Ordinal_Position");
			// Every slot from 0 to 9 is assigned before base.Initialize runs.
			base.Initialize();
		}
		/// <summary>Return a table containing the requested results.</summary>
		/// <param name="dataAccess">The data access engine.</param>
		/// <param name="query">The query to process.</param>
		/// <param name="parameters">The parameters for the query.</param>
		/// <returns>A vector containing the matching rows.</returns>
		public override ItemList2<DataRow2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.QueryParameterCollection parameters) {
			// The same cast requirement as the other metadata tables applies here: dataAccess must
			// be a MetadataConnection wrapping an ODataConnection2.
			ODataConnection2	connection		= (ODataConnection2)((MetadataConnection)dataAccess).GetConnection();
			string				catalog			= this.GetFilterValue(query, "CatalogName", parameters);
			string				schema			= this.GetFilterValue(query, "SchemaName", parameters);
			// Only catalog, schema and table are read as filters. Index name and column name
			// filters in the query are not applied by this method.
			string				table			= this.GetFilterValue(query, "TableName", parameters);
			// The four flags are set once and passed to GetIndexInfos unchanged.
			ConstraintFlags		options			= new ConstraintFlags();

			options.IsInitialized	= false;
			options.IsPooled		= false;
			options.IsFrozen		= true;
			options.IsTrusted		= true;

			EvdeFen.Sql.IndexInfo[]		indexes			= null;
			try {
				// indexes stays null when the call throws and the exception is not rethrown. The
				// null check below then returns an empty list.
				indexes			= connection.GetIndexInfos(catalog, schema, table, options);
			} catch (Exception ex) {
				// The error handling mirrors the function parameter table: the exception is
				// rethrown only when ShouldSuppressError returns true.
				if (this.ShouldSuppressError(dataAccess, ex))
					throw;
			}
			if (indexes == null)
				return new ItemList2<DataRow2>();

			ItemList2<DataRow2>	rtnRows			= new ItemList2<DataRow2>();
			// Unlike the parameter table, no row is skipped here. Each IndexInfo returned becomes
			// exactly one row.
			for (int i = 0; i < indexes.Length; i++) {
				EvdeFen.Sql.IndexInfo	info	= indexes[i];
				ObjectList			value	= new ObjectList(this.Columns.Length);
				value.S(this.Columns.Length);
				value.K(IndexesTable.CatalogColumn, info.GetCatalogName());
				value.K(IndexesTable.SchemaColumn, info.GetSchemaName());
				value.K(IndexesTable.TableNameColumn, info.GetTableName());
				value.K(IndexesTable.IndexNameColumn, info.GetIndexName());
				value.K(IndexesTable.ColumnNameColumn, info.GetColumnName());
				// The boolean flags and the ordinal are converted with "" +, so the row stores
				// their text form.
				value.K(IndexesTable.UniqueColumn, "" + info.GetIsUnique());
				value.K(IndexesTable.PrimaryColumn, "" + info.GetIsprimary());
				value.K(IndexesTable.IndexTypeColumn, "" + info.GetType());
				value.K(IndexesTable.SortOrderColumn, info.GetSortOrder());
				value.K(IndexesTable.OrdinalPositionColumn, "" + info.GetOrdinal());
				// The row wraps the value list in RowDescriptor, ODataEntryDocument and
				// ODataEntryReader, matching the pattern used by the other tables.
				DataRow2	item		= new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, value, null)), true);
				rtnRows.Add(item);
			}
			return rtnRows;
		}
	}
	#endregion
	
	#region Class ConnectionPropertiesTable
	/// <summary>Exposes the available connection properties.</summary>
	internal sealed class ConnectionPropertiesTable : SystemTable {
		/// <summary>Identifies the Name column.</summary>
		public static readonly int NameColumn				= 0;
		/// <summary>Identifies the ShortDescription column.</summary>
		public static readonly int ShortDescriptionColumn	= 1;
		/// <summary>Identifies the Type column.</summary>
		public static readonly int TypeColumn				= 2;
		/// <summary>Identifies the Values column.</summary>
		public static readonly int ValuesColumn				= 3;
		/// <summary>Identifies the Default column.</summary>
		public static readonly int DefaultValueColumn		= 4;
		/// <summary>Identifies the Category column.</summary>
		public static readonly int CategoryColumn			= 5;
		/// <summary>Identifies the Required column.</summary>
		public static readonly int RequiredColumn			= 6;
		/// <summary>Identifies the Value column.</summary>
		public static readonly int ValueColumn				= 7;
		/// <summary>Identifies the IsSessionProperty column.</summary>
		public static readonly int IsSessionPropertyColumn	= 8;
		/// <summary>Identifies the Sensitivity column.</summary>
		public static readonly int SensitivityColumn		= 9;
		/// <summary>Identifies the PropertyName column.</summary>
		public static readonly int PropertyNameColumn		= 10;
		/// <summary>Identifies the Ordinal column.</summary>
		public static readonly int OrdinalColumn			= 11;
		/// <summary>Identifies the CatOrdinal column.</summary>
		public static readonly int CatalogOrdinalColumn		= 12;
		/// <summary>Identifies the Hierarchy column.</summary>
		public static readonly int HierarchyColumn			= 13;
		/// <summary>Identifies the Visible column.</summary>
		public static readonly int VisibleColumn			= 14;
		/// <summary>Identifies the ETC column.</summary>
		public static readonly int EtcColumn				= 15;
		/// <summary>Identifies the platform column.</summary>
		public static readonly int PlatformColumn			= 16;
		/// <summary>Identifies the alias column.</summary>
		public static readonly int AliasColumn				= 17;
		/// <summary>Identifies the usercredential column.</summary>
		public static readonly int UserCredentialColumn		= 18;
		/// <summary>Initializes a new instance of this table.</summary>
		public ConnectionPropertiesTable(): base("sys_connection_props") {
		}
		/// <summary>Prepare this instance.</summary>
		public override void Initialize() {
			// Nineteen fixed columns and no custom definitions. The platform column at slot 16 is
			// created as a pseudo column rather than a string column.
			ColumnOffset		= 19;
			ColumnDefinitions	= new ColumnDefinition[0];

			this.Columns	= new EvdeFen.Sql.ColumnInfo[ColumnOffset + ColumnDefinitions.Length];

			this.Columns[NameColumn]				= this.CreateStringColumn(NameColumn, "Name", 255);
			this.Columns[ShortDescriptionColumn]	= this.CreateStringColumn(ShortDescriptionColumn, "ShortDescription", 2000);
			this.Columns[TypeColumn]				= this.CreateStringColumn(TypeColumn, "Type", 255);
			this.Columns[ValuesColumn]				= this.CreateStringColumn(ValuesColumn, "Values", 2000);
			this.Columns[DefaultValueColumn]		= this.CreateStringColumn(DefaultValueColumn, "Default", 2000);
			this.Columns[CategoryColumn]			= this.CreateStringColumn(CategoryColumn, "Category", 255);
			this.Columns[RequiredColumn]			= this.CreateBitColumn(RequiredColumn, "Required");
			this.Columns[ValueColumn]				= this.CreateStringColumn(ValueColumn, "Value", 2000);
			this.Columns[IsSessionPropertyColumn]	= this.CreateStringColumn(IsSessionPropertyColumn, "IsSessionProperty", 255);
			this.Columns[SensitivityColumn]			= this.CreateStringColumn(SensitivityColumn, "Sensitivity", 255);
			this.Columns[PropertyNameColumn]		= this.CreateStringColumn(PropertyNameColumn, "PropertyName", 255);
			this.Columns[OrdinalColumn]				= this.CreateIntColumn(OrdinalColumn, "Ordinal");
			this.Columns[CatalogOrdinalColumn]		= this.CreateIntColumn(CatalogOrdinalColumn, "CatOrdinal");
			this.Columns[HierarchyColumn]			= this.CreateStringColumn(HierarchyColumn, "Hierarchy", 255);
			this.Columns[VisibleColumn]				= this.CreateBitColumn(VisibleColumn, "Visible");
			this.Columns[EtcColumn]					= this.CreateStringColumn(EtcColumn, "ETC", 2000);
			// platform is the only pseudo column. QueryRows reads it as a filter value but never
			// assigns it in either branch, so that slot keeps whatever S left in it.
			this.Columns[PlatformColumn]			= this.CreatePseudoColumn(PlatformColumn, "platform", 20);
			this.Columns[AliasColumn]				= this.CreateStringColumn(AliasColumn, "alias", 2000);
			this.Columns[UserCredentialColumn]		= this.CreateBitColumn(UserCredentialColumn, "usercredential");
			// All 19 slots are assigned before base.Initialize runs.
			base.Initialize();
		}
		/// <summary>Return a table containing the requested results.</summary>
		/// <param name="dataAccess">The data access engine.</param>
		/// <param name="query">The query to process.</param>
		/// <param name="parameters">The parameters for the query.</param>
		/// <returns>A vector containing the matching rows.</returns>
		public override ItemList2<DataRow2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.QueryParameterCollection parameters) {
			// The connection is used to read live property values and to classify properties as
			// restricted, sensitive, masked or external-token.
			ODataConnection2	connection		= (ODataConnection2)((MetadataConnection)dataAccess).GetConnection();

			ItemList2<DataRow2>	rtnRows		= new ItemList2<DataRow2>();
			DataRow2		row;
			// The platform filter and the literal "ado" are both passed to Tf. The result selects
			// which PropertyCursor ProviderInfo.K returns in both branches below.
			string				platform	= StringUtil.Tf(this.GetFilterValue(query, "platform", parameters), "ado");
			// When the IsSessionProperty filter reads as true through Tx, only session properties
			// are listed and the method returns from inside this block. The Visible filter and the
			// hidden-property rules below never apply to this path.
			if (StringUtil.Tx(this.GetFilterValue(query, "IsSessionProperty", parameters), false)) {
				PropertyCursor	enumer	= ProviderInfo.K(platform);
				// A null cursor for the platform yields an empty result rather than an exception.
				if (enumer == null)
					return new ItemList2<DataRow2>();

				while (enumer.S()) {
					// Cursor field 13 is the same field that the general branch stores in
					// IsSessionProperty. Entries where Tx reads it as false are skipped here.
					if (!StringUtil.Tx(enumer.S(13), false))
						continue;

					string	name	= enumer.S(0);
					// Session properties always show their live value from the connection. Neither
					// branch masks a session value.
					string	value	= connection.GetConnectionProperty(name);
					ObjectList		data	= new ObjectList(this.Columns.Length);
					data.S(this.Columns.Length);
					data.K(ConnectionPropertiesTable.NameColumn, name);
					// Every session row gets a fixed description, type "String", Required "false"
					// and Visible "false". Only name, value and property name vary from row to
					// row.
					data.K(ConnectionPropertiesTable.ShortDescriptionColumn, "This is a session property, used to save information about this connection.");
					data.K(ConnectionPropertiesTable.TypeColumn, "String");
					data.K(ConnectionPropertiesTable.ValuesColumn, "");
					data.K(ConnectionPropertiesTable.DefaultValueColumn, "");
					data.K(ConnectionPropertiesTable.CategoryColumn, "");
					data.K(ConnectionPropertiesTable.RequiredColumn, "false");
					data.K(ConnectionPropertiesTable.ValueColumn, value);
					data.K(ConnectionPropertiesTable.IsSessionPropertyColumn, "true");
					// Sensitivity, Ordinal, CatOrdinal, Hierarchy and ETC are stored as null in
					// session rows, while Values, Default, Category and alias are stored as empty
					// strings.
					data.K(ConnectionPropertiesTable.SensitivityColumn, null);
					data.K(ConnectionPropertiesTable.PropertyNameColumn, name);
					data.K(ConnectionPropertiesTable.OrdinalColumn, null);
					data.K(ConnectionPropertiesTable.CatalogOrdinalColumn, null);
					data.K(ConnectionPropertiesTable.HierarchyColumn, null);
					data.K(ConnectionPropertiesTable.VisibleColumn, "false");
					data.K(ConnectionPropertiesTable.EtcColumn, null);
					data.K(ConnectionPropertiesTable.AliasColumn, "");
					data.K(ConnectionPropertiesTable.UserCredentialColumn, "false");

					row		= new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, data, null)), true);
					rtnRows.Add(row);
				}
				// The session-only list is returned here, so a query that sets IsSessionProperty
				// true never sees non-session properties.
				return rtnRows;
			}
			// The Visible filter is read as a list of values. When the query has no such filter it
			// is null and no visibility test is applied.
			string[]	filter		= this.GetParameterValues(query, "Visible", parameters);
			// The cursor is fetched again for the general listing, and a null cursor again gives
			// an empty list.
			PropertyCursor	enumerator	= ProviderInfo.K(platform);
			if (enumerator == null)
				return new ItemList2<DataRow2>();

			// we don't want to show some properties for certain platform.
			string[]		hiddenProperties	= null;
			// Only when TL matches "apiserver" against the platform does hiddenProperties get a
			// value; for every other platform it stays null.
			if (StringUtil.TL("apiserver", platform))
				hiddenProperties	= new string[] {"RTK"};

			// Each cursor entry is checked in three steps, in this order: the restricted-property
			// rule, then value masking, then the Visible filter. Only entries that pass become
			// rows.
			while (enumerator.S()) {
				string	name		= enumerator.S(0);
				bool	sessionProp	= StringUtil.Tx(enumerator.S(13), false);
				// A restricted property is skipped unless hiddenProperties is set and TE finds its
				// name there. On the "apiserver" platform a restricted "RTK" is therefore still
				// listed, while other restricted properties are dropped.
				if (connection.IsRestrictedProperty(name) && (hiddenProperties == null || StringUtil.TE(hiddenProperties, name) == -1))
					continue;

				string	value;
				// The value shown depends on the property's kind. Session properties show the live
				// value, sensitive or masked properties show "*****", and all others show the live
				// value unless it is an external token.
				if (sessionProp)
					value	= connection.GetConnectionProperty(name);
				else if (connection.IsSensitiveProperty(name) || connection.IsMaskedProperty(name))
					value	= "*****";
				else {
					// Only in this branch is the value read before the token check, since
					// IsExternalTokenProperty takes both the name and the value.
					value	= connection.GetConnectionProperty(name);
					if (connection.IsExternalTokenProperty(name, value))
						value	= "externalToken://*****";
				}

				// With a Visible filter present, an entry is kept when TE finds the "true" or
				// "false" text from enumerator.u() in the filter, or when its name is in
				// hiddenProperties. Names in hiddenProperties therefore bypass the Visible filter.
				if (filter != null && !((StringUtil.TE(filter, enumerator.u()? "true": "false") != -1) || (hiddenProperties != null && StringUtil.TE(hiddenProperties, name) != -1)))
					continue;

				ObjectList		data		= new ObjectList(this.Columns.Length);
				data.S(this.Columns.Length);
				// Name comes from cursor field 1 while PropertyName comes from field 0, so the two
				// columns can differ for the same row.
				data.K(ConnectionPropertiesTable.NameColumn, enumerator.S(1));
				data.K(ConnectionPropertiesTable.ShortDescriptionColumn, enumerator.S(5));
				data.K(ConnectionPropertiesTable.TypeColumn, enumerator.S(2));
				data.K(ConnectionPropertiesTable.ValuesColumn, enumerator.S(4));
				data.K(ConnectionPropertiesTable.DefaultValueColumn, enumerator.S(3));
				data.K(ConnectionPropertiesTable.CategoryColumn, enumerator.S(7));
				data.K(ConnectionPropertiesTable.RequiredColumn, enumerator.S(6));
				data.K(ConnectionPropertiesTable.ValueColumn, value);
				data.K(ConnectionPropertiesTable.IsSessionPropertyColumn, enumerator.S(13));
				data.K(ConnectionPropertiesTable.SensitivityColumn, enumerator.S(9));
				data.K(ConnectionPropertiesTable.PropertyNameColumn, name);
				string	ordinal		= enumerator.S(10);
				// When Nm holds for the ordinal text, null is stored instead of the text.
				// CatOrdinal below follows the same rule.
				data.K(ConnectionPropertiesTable.OrdinalColumn, StringUtil.Nm(ordinal)? null: ordinal);
				string	catOrdinal	= enumerator.S(11);
				data.K(ConnectionPropertiesTable.CatalogOrdinalColumn, StringUtil.Nm(catOrdinal)? null: catOrdinal);
				data.K(ConnectionPropertiesTable.HierarchyColumn, enumerator.S(12));
				data.K(ConnectionPropertiesTable.VisibleColumn, enumerator.S(8));
				data.K(ConnectionPropertiesTable.EtcColumn, enumerator.S(14));
				data.K(ConnectionPropertiesTable.AliasColumn, enumerator.S(15));
				// usercredential is filled from cursor field 18, after the alias from field 15.
				// Fields 16 and 17 are not read by this method.
				data.K(ConnectionPropertiesTable.UserCredentialColumn, enumerator.S(18));

				row		= new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, data, null)), true);
				rtnRows.Add(row);
			}
			// Rows appear in cursor order, after the restricted and Visible filters have removed
			// entries.
			return rtnRows;
		}
	}
	#endregion
	
	#region Class TableTypesTable
	/// <summary>Identifies the table types of the OData service.</summary>
	internal sealed class TableTypesTable : SystemTable {
		/// <summary>Identifies the Name column.</summary>
		public static readonly int NameColumn				= 0;
		/// <summary>Identifies the Type column.</summary>
		public static readonly int TypeColumn				= 1;
		/// <summary>Initializes a new instance of this table.</summary>
		public TableTypesTable(): base("sys_tableTypes") {
		}
		/// <summary>Prepare this instance.</summary>
		public override void Initialize() {
			// Two columns, Name and Type, with no custom definitions.
			ColumnOffset		= 2;
			ColumnDefinitions	= new ColumnDefinition[0];

			Columns	= new EvdeFen.Sql.ColumnInfo[ColumnOffset + ColumnDefinitions.Length];

			// This column is built directly as a MetaInfo instead of through CreateStringColumn.
			// When Options.UpperCaseIdentifiers is set, every catalog, schema, table and column name goes
			// through StringUtil.Nx.
			Columns[NameColumn]		=	new EvdeFen.Sql.MetaInfo(
			                NameColumn,
			                Options.UpperCaseIdentifiers? StringUtil.Nx("CData"): "CData",
			                Options.UpperCaseIdentifiers? StringUtil.Nx("OData"): "OData",
			                Options.UpperCaseIdentifiers? StringUtil.Nx(TableName): TableName,
			                Options.UpperCaseIdentifiers? StringUtil.Nx(TableName): TableName,
			                Options.UpperCaseIdentifiers ? StringUtil.Nx("Name") : "Name",
			                Options.UpperCaseIdentifiers ? StringUtil.Nx("Name") : "Name",
			                16,
			                0,
			                50,
			                0,
			                0, false, false, false, false, false, false, false, (String)null, (String)null, null);

			// The Type column is built the same way as Name. Only the index and the column name
			// differ, and the same UpperCaseIdentifiers switch applies to every name argument.
			Columns[TypeColumn]		=	new EvdeFen.Sql.MetaInfo(
			                TypeColumn,
			                Options.UpperCaseIdentifiers? StringUtil.Nx("CData"): "CData",
			                Options.UpperCaseIdentifiers? StringUtil.Nx("OData"): "OData",
			                Options.UpperCaseIdentifiers? StringUtil.Nx(TableName): TableName,
			                Options.UpperCaseIdentifiers? StringUtil.Nx(TableName): TableName,
			                Options.UpperCaseIdentifiers? StringUtil.Nx("Type"): "Type",
			                Options.UpperCaseIdentifiers? StringUtil.Nx("Type"): "Type",
			                16,
			                0,
			                50,
			                0,
			                0, false, false, false, false, false, false, false, (String)null, (String)null, null);

			// base.Initialize runs after both MetaInfo slots are set.
			base.Initialize();
		}
		/// <summary>Return a table containing the requested results.</summary>
		/// <param name="dataAccess">The data access engine.</param>
		/// <param name="query">The query to process.</param>
		/// <param name="parameters">The parameters for the query.</param>
		/// <returns>A vector containing the matching rows.</returns>
		public override ItemList2<DataRow2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.QueryParameterCollection parameters) {
			ODataConnection2	connection	= (ODataConnection2)((MetadataConnection)dataAccess).GetConnection();

			// A table type extension on the connection, when present, supplies the type names.
			// Otherwise a single "TABLE" and a single "VIEW" are listed.
			EvdeFen.Sql.ITableTypeExtension	tableTypeExt	= connection.GetTableTypeExtension();
			string[]	tables;
			string[]	views;
			if (tableTypeExt != null) {
				// The extension's table and view type arrays are used as returned, with no merging
				// with the defaults.
				tables	= tableTypeExt.GetTableTypes();
				views	= tableTypeExt.GetViewTypes();
			} else {
				tables	= new string[] { "TABLE" };
				views	= new string[] { "VIEW" };
			}
			ItemList2<DataRow2>	rtnRows		= new ItemList2<DataRow2>();
			// Every name from the tables array gets "TABLE" in the Type column, whatever the name
			// itself is. For example, tables {"TABLE", "SYSTEM TABLE"} and views {"VIEW"} give
			// three rows, with the two table rows listed first.
			for (int i = 0; i < tables.Length; i++) {
				ObjectList	value	= new ObjectList(this.Columns.Length);
				// Values are appended with Add rather than placed by index. The order Name then
				// Type must therefore match NameColumn = 0 and TypeColumn = 1.
				value.Add(tables[i]);
				value.Add("TABLE");
				DataRow2 item = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, value, null)), true);
				rtnRows.Add(item);
			}
			// View rows follow all table rows, and each gets "VIEW" as its Type.
			for (int i = 0; i < views.Length; i++) {
				ObjectList	value	= new ObjectList(this.Columns.Length);
				value.Add(views[i]);
				value.Add("VIEW");
				DataRow2 item = new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, value, null)), true);
				rtnRows.Add(item);
			}
			// The rows returned are every table type followed by every view type. No query filter
			// is applied.
			return rtnRows;
		}
	}
	#endregion

	#region Class SqlInfoTable
	/// <summary>Enumarates the properties of this connection.</summary>
	internal sealed class SqlInfoTable : SystemTable {
		/// <summary>Identifies the NAME column.</summary>
		public static readonly int	NameColumn	= 0;
		/// <summary>Identifies the VALUE column.</summary>
		public static readonly int	ValueColumn	= 1;
		/// <summary>
		/// This array is parallel to AggregateLabels: entry i is the feature flag whose presence
		/// adds label i. Both arrays must keep the same length and order.
		/// </summary>
		public static readonly string[]	AggregateFlagNames		= { "avg",	"count",	"max",	"min",	"sum",	"distinct",	"countdistinct" };
		/// <summary>
		/// The labels are the uppercase forms shown in AGGREGATE_FUNCTIONS, one for each flag at
		/// the same index.
		/// </summary>
		public static readonly string[]	AggregateLabels			= { "AVG",	"COUNT",	"MAX",	"MIN",	"SUM",	"DISTINCT",	"COUNTDISTINCT" };
		/// <summary>Initializes a new instance of this table.</summary>
		public SqlInfoTable(): base("sys_sqlinfo") {
		}
		/// <summary>Prepare this instance.</summary>
		public override void Initialize() {
			// A name/value table with two string columns: NAME up to 255 characters and VALUE up
			// to 2000.
			ColumnOffset		= 2;
			ColumnDefinitions	= new ColumnDefinition[0];

			this.Columns	= new EvdeFen.Sql.ColumnInfo[ColumnOffset + ColumnDefinitions.Length];

			this.Columns[NameColumn]		= this.CreateStringColumn(NameColumn, "NAME", 255);
			this.Columns[ValueColumn]		= this.CreateStringColumn(ValueColumn, "VALUE", 2000);
			base.Initialize();
		}
		/// <summary>Return a table containing the requested results.</summary>
		/// <param name="dataAccess">The data access engine.</param>
		/// <param name="query">The query to process.</param>
		/// <param name="parameters">The parameters for the query.</param>
		/// <returns>A vector containing the matching rows.</returns>
		public override ItemList2<DataRow2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.QueryParameterCollection parameters) {
			// The connection supplies the feature flags and options that BuildRows turns into
			// name/value rows.
			ODataConnection2	connection		= (ODataConnection2)((MetadataConnection)dataAccess).GetConnection();

			connection.GetDataAccess();

			// Every row is built before any filtering, so each query evaluates all features and
			// options on the connection.
			ItemList2<DataRow2>	rtnRows			= this.BuildRows(connection);

			EvdeFen.Sql.SqlConditionNode criteria = query.GetCriteria();
			// Only a single SqlCriteria node is used for filtering. Any other criteria shape, or
			// no criteria, returns every row unfiltered.
			if (!(criteria is EvdeFen.Sql.SqlCriteria))
				return rtnRows;

			EvdeFen.Sql.SqlCriteria crit = (EvdeFen.Sql.SqlCriteria)criteria;
			// Filtering also requires a column on the left, a non-null operator string and a
			// non-null right operand. Otherwise all rows are returned.
			if (!(crit.GetLeft() is EvdeFen.Sql.SqlGeneralColumn) || crit.GetOperatorAsString() == null || crit.GetRight() == null)
				return rtnRows;

			try {
				// The right operand is evaluated to a string and compared against the column named
				// on the left, using the resolved column name.
				rtnRows = SqlInfoTable.FilterRows(crit.GetResolvedLeftName(), crit.GetOperatorAsString(), crit.GetRight().Evaluate().GetValueAsString(null), rtnRows);
			} catch (Exception e) {
				// Any failure while evaluating or filtering is rethrown as a ConnectorException
				// with an empty first argument, and the original exception is kept as the inner
				// exception.
				throw new ConnectorException("", ExceptionFormatter.N(e), e);
			}

			return rtnRows;
		}
		/// <summary>
		/// The rows are added in a fixed order, one name/value pair each. The only optional row is
		/// DIALECT, which is added only when the dialect option is a non-Dialect object.
		/// </summary>
		private ItemList2<DataRow2> BuildRows(ODataConnection2 connection) {
			ItemList2<DataRow2>	rtnRows	= new ItemList2<DataRow2>();
			// The "aggs" feature alone lists every aggregate label. Otherwise each individual flag
			// in AggregateFlagNames is checked.
			if (connection.HasFeature("aggs")) {
				rtnRows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT"));
			} else {
				SqlStringBuilder aggFuncs = new SqlStringBuilder();
				// Labels are appended in array order, and ", " is added before a label only when
				// W() is above zero.
				for (int i = 0; i < AggregateFlagNames.Length; i++) {
					if (connection.HasFeature(AggregateFlagNames[i])) {
						if (aggFuncs.W() > 0)
							aggFuncs.OGI(", ");
						aggFuncs.OGI(AggregateLabels[i]);
					}
				}
				rtnRows.Add(this.CreateRow("AGGREGATE_FUNCTIONS", aggFuncs.ToString()));
			}
			// COUNT reports "YES" or "NO" from the "count" feature, independent of the aggregate
			// list above.
			rtnRows.Add(this.CreateRow("COUNT", connection.HasFeature("count")? "YES": "NO"));
			rtnRows.Add(this.CreateRow("CREATE_TABLE", connection.HasFeature("create")? "CREATE_TABLE": "NO"));
			// Quote characters default to "[" and "]" when the connection sets no option.
			rtnRows.Add(this.CreateRow("IDENTIFIER_QUOTE_OPEN_CHAR", connection.GetStringOption(EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "[")));
			rtnRows.Add(this.CreateRow("IDENTIFIER_QUOTE_CLOSE_CHAR", connection.GetStringOption(EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]")));

			// The operator list comes from ProviderInfo.y through GetSupportedOperators. A null
			// result gives an empty string in SUPPORTED_OPERATORS.
			SqlStringBuilder	supportedOps	= new SqlStringBuilder();
			if (SqlInfoTable.GetSupportedOperators() != null) {
				foreach (string item in SqlInfoTable.GetSupportedOperators()) {
					if (supportedOps.W() > 0)
						supportedOps.OGI(", ");
					supportedOps.OGI(item);
				}
			}
			rtnRows.Add(this.CreateRow("SUPPORTED_OPERATORS", supportedOps.ToString()));
			// Without "groupby" the value is "NO". With it, "groupbynorelation" selects
			// NO_RELATION, otherwise EQUALS_SELECT, and "groupbycollate" appends a suffix. For
			// example, groupby plus groupbycollate gives "EQUALS_SELECT, SQL_GB_COLLATE".
			string	groupBy	= "NO";
			if (connection.HasFeature("groupby")) {
				groupBy = "";
				if (connection.HasFeature("groupbynorelation"))
					groupBy = "NO_RELATION";
				else
					groupBy = "EQUALS_SELECT";
				if (connection.HasFeature("groupbycollate"))
					groupBy += ", SQL_GB_COLLATE";
			}
			rtnRows.Add(this.CreateRow("GROUP_BY", groupBy));
			string	outerJoins	= "";
			// "joins" is checked first, so when both "joins" and "joinsfull" are set the shorter
			// LEFT, RIGHT, FULL, INNER list is used.
			if (connection.HasFeature("joins"))
				outerJoins = "LEFT, RIGHT, FULL, INNER";
			else if (connection.HasFeature("joinsfull")) {
				outerJoins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
			}
			// With neither join feature, OJ_CAPABILITIES is "NO" rather than the empty outerJoins
			// string. OUTER_JOINS follows the same two flags.
			rtnRows.Add(this.CreateRow("OJ_CAPABILITIES", connection.HasFeature("joins") || connection.HasFeature("joinsfull")? outerJoins: "NO"));
			rtnRows.Add(this.CreateRow("OUTER_JOINS", connection.HasFeature("joins") || connection.HasFeature("joinsfull")? "YES": "NO"));

			string	subQueries	= "";
			// "subqueriesfull" wins over "subqueries". When neither is set, subQueries stays
			// empty, and the Nm test below turns that into "NO".
			if (connection.HasFeature("subqueriesfull")) {
				subQueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
			} else if (connection.HasFeature("subqueries")) {
				subQueries = "COMPARISON, EXISTS, IN";
			}
			rtnRows.Add(this.CreateRow("SUBQUERIES", StringUtil.Nm(subQueries)? "NO": subQueries));

			// Each function list comes from a DbOption string and goes through its formatter,
			// which falls back to a fixed default list when the option is empty.
			rtnRows.Add(this.CreateRow("STRING_FUNCTIONS", FormatStringFunctions(connection.GetDbOptionString(EvdeFen.Sql.DbOptions.StringFunctions))));
			rtnRows.Add(this.CreateRow("NUMERIC_FUNCTIONS", FormatNumericFunctions(connection.GetDbOptionString(EvdeFen.Sql.DbOptions.NumericFunctions))));
			rtnRows.Add(this.CreateRow("TIMEDATE_FUNCTIONS", FormatTimeDateFunctions(connection.GetDbOptionString(EvdeFen.Sql.DbOptions.TimeDateFunctions))));

			rtnRows.Add(this.CreateRow("REPLICATION_SKIP_TABLES", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationSkipTables, null)));
			rtnRows.Add(this.CreateRow("REPLICATION_TIMECHECK_COLUMNS", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationTimeCheckColumns, null)));
			rtnRows.Add(this.CreateRow("IDENTIFIER_PATTERN", connection.GetStringOption(EvdeFen.Sql.DbOptions.IdentifierPattern, null)));
			rtnRows.Add(this.CreateRow("SUPPORT_TRANSACTION", connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportTransaction, false) ? "YES" : "NO"));
			// DIALECT is added only when the option is set and is not a Dialect object. In that
			// case the value is cast to string.
			object dialect = connection.GetOption(EvdeFen.Sql.DbOptions.Dialect);
			if (dialect != null && (!(dialect is EvdeFen.Sql.Dialect)))
				rtnRows.Add(this.CreateRow("DIALECT", (string)dialect));
			rtnRows.Add(this.CreateRow("KEY_PROPERTIES", connection.GetStringOption(EvdeFen.Sql.DbOptions.KeyProperties, null)));

			rtnRows.Add(this.CreateRow("SUPPORTS_MULTIPLE_SCHEMAS", connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) ? "YES" : "NO"));
			rtnRows.Add(this.CreateRow("SUPPORTS_MULTIPLE_CATALOGS", connection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) ? "YES" : "NO"));

			// The literal names are uppercased, so the rows are named DATASYNCVERSION and
			// DATASYNCCATEGORY, and their values come from ProviderInfo.j.
			rtnRows.Add(this.CreateRow("DataSyncVersion".ToUpper(), ProviderInfo.j("DataSyncVersion")));
			rtnRows.Add(this.CreateRow("DataSyncCategory".ToUpper(), ProviderInfo.j("DataSyncCategory")));
			// This flag is "true" only when SupportsEnhancedSql finds a DebugLog in the
			// connection's data access chain.
			rtnRows.Add(this.CreateRow("SUPPORTSENHANCEDSQL", SqlInfoTable.SupportsEnhancedSql(connection) ? "true" : "false"));
			// Batch support is "YES" when any one of bulk insert, update or delete is a feature.
			rtnRows.Add(this.CreateRow("SUPPORTS_BATCH_OPERATIONS", connection.HasFeature("bulkinsert") || connection.HasFeature("bulkupdate") || connection.HasFeature("bulkdelete") ? "YES" : "NO"));
			rtnRows.Add(this.CreateRow("SQL_CAP", SqlInfoTable.GetSqlCapabilities()));
			rtnRows.Add(this.CreateRow("APP_CFG", ProviderInfo.j("AppCfg")));
			rtnRows.Add(this.CreateRow("PREFERRED_CACHE_OPTIONS", (string)connection.GetDbOption(EvdeFen.Sql.DbOptions.PreferredCacheOptions)));
			rtnRows.Add(this.CreateRow("ENABLE_EF_ADVANCED_QUERY", connection.GetBoolOption(EvdeFen.Sql.DbOptions.EnableEFAdvancedQuery, false) ? "YES" : "NO"));
			rtnRows.Add(this.CreateRow("PSEUDO_COLUMNS", connection.GetStringOption(EvdeFen.Sql.DbOptions.PseudoColumns, null)));
			rtnRows.Add(this.CreateRow("MERGE_ALWAYS", connection.GetBoolOption(EvdeFen.Sql.DbOptions.MergeAlways, false) ? "true" : "false"));
			rtnRows.Add(this.CreateRow("REPLICATION_MIN_DATE_QUERY", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMinDateQuery, null)));
			rtnRows.Add(this.CreateRow("REPLICATION_MIN_FUNCTION", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMinFunction, null)));
			rtnRows.Add(this.CreateRow("REPLICATION_START_DATE", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationStartDate, null)));
			rtnRows.Add(this.CreateRow("REPLICATION_MAX_DATE_QUERY", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMaxDateQuery, null)));
			rtnRows.Add(this.CreateRow("REPLICATION_MAX_FUNCTION", connection.GetStringOption(EvdeFen.Sql.DbOptions.ReplicationMaxFunction, null)));
			rtnRows.Add(this.CreateRow("IGNORE_INTERVALS_ON_INITIAL_REPLICATE", connection.GetStringOption(EvdeFen.Sql.DbOptions.IgnoreIntervalsOnInitialReplicate, null)));
			rtnRows.Add(this.CreateRow("CHECKCACHE_USE_PARENTID", connection.GetBoolOption(EvdeFen.Sql.DbOptions.CheckCacheUseParentId, false) ? "true" : "false"));
			// A null option gives an empty string. Otherwise the values are joined through NP with
			// "," as the first argument.
			string[] createSchemaProcedures = connection.GetStringOptions(EvdeFen.Sql.DbOptions.CreateSchemaProcedures, null);
			rtnRows.Add(this.CreateRow("CREATE_SCHEMA_PROCEDURES", createSchemaProcedures != null ? StringUtil.NP(",", createSchemaProcedures) : ""));
			rtnRows.Add(this.CreateRow("ALLOW_MULTIPLE_SCHEMAS", connection.GetBoolOption(EvdeFen.Sql.DbOptions.AllowMultipleSchemas, false) ? "YES" : "NO"));
			rtnRows.Add(this.CreateRow("RealDB".ToUpper(), ProviderInfo.j("RealDB")));

			return rtnRows;
		}
		/// <summary>
		/// Returns a new list and leaves source unchanged. Only LIKE and = can match, so any other
		/// operator yields an empty result.
		/// </summary>
		private static ItemList2<DataRow2> FilterRows(string name, string op, string value, ItemList2<DataRow2> source) {
			ItemList2<DataRow2>	rtnRows	= new ItemList2<DataRow2>();

			foreach (DataRow2 row in source) {
				// Rows whose Dq value for the named column is null are dropped, whatever the
				// operator.
				string	set	= row.Dq(name);
				if (set == null)
					continue;

				bool	matches	= false;
				// The operator is compared with "LIKE" through StringUtil2.f. For LIKE, the value
				// goes through Nd before GlobMatcher.N tests it against the row value.
				if (StringUtil2.f(op, "LIKE")) {
					matches = GlobMatcher.N(set, StringUtil.Nd(value));
				} else if (op.Equals("="))
					matches = StringUtil2.f(set, value);

				// Matching rows keep their source order.
				if (matches)
					rtnRows.Add(row);
			}

			return rtnRows;
		}
		/// <summary>
		/// Builds a two-column row: name in slot 0 and value in slot 1. A null value is stored as
		/// given.
		/// </summary>
		private DataRow2 CreateRow(string name, string value) {
			ObjectList	data	= new ObjectList(Columns.Length);
			data.S(this.Columns.Length);
			data.K(NameColumn, name);
			data.K(ValueColumn, value);
			return new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, this.ColumnIndex, data, null)), true);
		}
		#region Private static methods
		/// <summary>
		/// Supported operators come from ProviderInfo.y and may be null, which BuildRows treats as
		/// an empty list.
		/// </summary>
		private static string[] GetSupportedOperators() {
			return ProviderInfo.y();
		}
		/// <summary>
		/// A non-empty option is split on ',' by Nf, and each piece is trimmed and uppercased, then
		/// joined with "," and no space. An option for which Nm holds returns the fixed default
		/// list instead.
		/// </summary>
		private static string FormatStringFunctions(string strFuncs) {
			if (!StringUtil.Nm(strFuncs)) {
				SqlStringBuilder retVal = new SqlStringBuilder();
				foreach (string func1 in StringUtil.Nf(strFuncs, ',')) {
					string	func	= func1.Trim();
					if (retVal.W() > 0)
						retVal.OGI(",");
					retVal.OGI(func.ToUpper());
				}
				return retVal.ToString();
			}
			return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM," +
						 "SOUNDEX,SPACE,SUBSTRING";
		}
		/// <summary>
		/// Works the same as FormatStringFunctions, with a numeric default list.
		/// </summary>
		private static string FormatNumericFunctions(string numFuncs) {
			if (!StringUtil.Nm(numFuncs)) {
				SqlStringBuilder retVal = new SqlStringBuilder();
				foreach (string func1 in StringUtil.Nf(numFuncs, ',')) {
					string	func	= func1.Trim();
					if (retVal.W() > 0)
						retVal.OGI(",");
					retVal.OGI(func.ToUpper());
				}
				return retVal.ToString();
			}
			return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10," +
						 "PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
		}
		/// <summary>
		/// Works the same as the other formatters. The default list has four date and time
		/// functions.
		/// </summary>
		private static string FormatTimeDateFunctions(string timeFuncs) {
			if (!StringUtil.Nm(timeFuncs)) {
				SqlStringBuilder retVal = new SqlStringBuilder();
				foreach (string func1 in StringUtil.Nf(timeFuncs, ',')) {
					string	func	= func1.Trim();
					if (retVal.W() > 0)
						retVal.OGI(",");
					retVal.OGI(func.ToUpper());
				}
				return retVal.ToString();
			}
			return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
		}
		/// <summary>
		/// Walks the data access chain from the connection's first link through GetNext. The result
		/// is true if any link is a DebugLog.
		/// </summary>
		private static bool SupportsEnhancedSql(ODataConnection2 connection) {
			bool retVal = false;
			EvdeFen.Sql.IDataAccess	curAccess	= connection.GetDataAccess();
			while (curAccess != null) {
				// The walk does not stop at the first DebugLog; it continues to the end of the
				// chain, which only sets retVal again.
				if (curAccess is DebugLog)
					retVal = true;

				// An exception from GetNext ends the walk as if the chain had ended, and any
				// DebugLog found earlier still counts.
				try {
					curAccess = curAccess.GetNext();
				}
				catch (Exception) { curAccess = null; }
			}
			return retVal;
		}
		/// <summary>
		/// The SQL_CAP value comes from ProviderInfo.t and is passed through unchanged.
		/// </summary>
		private static string GetSqlCapabilities() {
			return ProviderInfo.t();
		}
		#endregion
	}
	#endregion

	#region Class QueryStatsTable
	/// <summary>Enumarates the queries that are being executed by this connection.</summary>
	internal sealed class QueryStatsTable : SystemTable {
		/// <summary>Identifies the Id column.</summary>
		public static readonly int	IdColumn				= 0;
		/// <summary>Identifies the Sql column.</summary>
		public static readonly int	SqlColumn				= 1;
		/// <summary>Identifies the StartTime column.</summary>
		public static readonly int	StartTimeColumn			= 2;
		/// <summary>Identifies the IsRunning column.</summary>
		public static readonly int	IsRunningColumn			= 3;
		/// <summary>Identifies the AffectedRows column.</summary>
		public static readonly int	AffectedRowsColumn		= 4;
		/// <summary>Initializes a new instance of this table.</summary>
		public QueryStatsTable(): base("sys_querystats") {
		}
		/// <summary>Prepare this instance.</summary>
		public override void Initialize() {
			// Five columns. StartTime is declared as a float column even though CreateRow fills it
			// with a formatted date string.
			ColumnOffset		= 5;
			ColumnDefinitions	= new ColumnDefinition[0];

			this.Columns	= new EvdeFen.Sql.ColumnInfo[ColumnOffset + ColumnDefinitions.Length];

			this.Columns[IdColumn]				= this.CreateStringColumn(IdColumn, "Id", 255);
			this.Columns[SqlColumn]				= this.CreateStringColumn(SqlColumn, "Sql", 255);
			this.Columns[StartTimeColumn]		= this.CreateFloatColumn(StartTimeColumn, "StartTime");
			this.Columns[IsRunningColumn]		= this.CreateBitColumn(IsRunningColumn, "IsRunning");
			this.Columns[AffectedRowsColumn]	= this.CreateDoubleColumn(AffectedRowsColumn, "AffectedRows");
			base.Initialize();
		}
		/// <summary>Return a table containing the requested results.</summary>
		/// <param name="dataAccess">The data access engine.</param>
		/// <param name="query">The query to process.</param>
		/// <param name="parameters">The parameters for the query.</param>
		/// <returns>A vector containing the matching rows.</returns>
		public override ItemList2<DataRow2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement query, EvdeFen.Sql.QueryParameterCollection parameters) {
			// Id and ConnectionId are the only filters read. They are passed to CacheKeyStore.C as
			// the query id and the connection id.
			string	name			= this.GetFilterValue(query, "Id", parameters);
			// ConnectionId is read as a filter even though Initialize defines no ConnectionId
			// column.
			string	connectionId	= this.GetFilterValue(query, "ConnectionId", parameters);
			return GetStats(connectionId, name);
		}
		/// <summary>
		/// Unlike the other tables, this one does not reach the OData connection. Its rows come
		/// only from CacheKeyStore records.
		/// </summary>
		private ItemList2<DataRow2> GetStats(string connectionId, string queryId) {
		  ItemList2<DataRow2> rows = new ItemList2<DataRow2>();
		  // Each record returned becomes one row, in the order CacheKeyStore.C yields them.
		  foreach(QueryStatRecord statInfo in CacheKeyStore.C(connectionId, queryId)) {
		    rows.Add(CreateRow(statInfo));
		  }

			return rows;
		}
		private DataRow2 CreateRow(QueryStatRecord statInfo) {
			ObjectList row = new ObjectList(this.Columns.Length);
			row.S(this.Columns.Length);
			row.K(IdColumn, statInfo.i);
			row.K(SqlColumn, statInfo.U);
			// A null A gives a null StartTime. Otherwise it is formatted with the pattern
			// "yyyy-MM-dd HH:mm:ss".
			row.K(StartTimeColumn, statInfo.A == null? null: statInfo.A.Oae("yyyy-MM-dd HH:mm:ss"));
			row.K(IsRunningColumn, statInfo.I ? "true" : "false");
			// jdr is turned into text with "" +, like the other numeric columns in these tables.
			row.K(AffectedRowsColumn, "" + statInfo.jdr);
			return new ODataEntryReader(new ODataEntryDocument("", new RowDescriptor(false, ColumnIndex, row, null)), true);
		}
	}
	#endregion

	#region Class SyncStatusTable
	/// <summary>Provices the OData replication status.</summary>
	internal sealed class SyncStatusTable : SystemTable {
		/// <summary>Identifies the ReplicateId column.</summary>
		public static readonly int	ReplicateIdColumn		= 0;
		/// <summary>Identifies the Source column.</summary>
		public static readonly int	SourceColumn			= 1;
		/// <summary>Identifies the Destination column.</summary>
		public static readonly int	DestinationColumn		= 2;
		/// <summary>Identifies the Query column.</summary>
		public static readonly int	QueryColumn				= 3;
		/// <summary>Identifies the LastModTime column.</summary>
		public static readonly int	LastModTimeColumn		= 4;
		/// <summary>Identifies the LastRunTime column.</summary>
		public static readonly int	LastRunTimeColumn		= 5;
		/// <summary>Identifies the Status column.</summary>
		public static readonly int	StatusColumn			= 6;
		/// <summary>Identifies the Info column.</summary>
		public static readonly int	InfoColumn				= 7;
		/// <summary>Identifies the AffectedRows column.</summary>
		public static readonly int	AffectedRowsColumn		= 8;
		/// <summary>Identifies the Other column.</summary>
		public static readonly int	OtherColumn				= 9;
		/// <summary>Initializes a new instance of this table.</summary>
		public SyncStatusTable(): base("sys_syncstatus") {
		}
		/// <summary>Prepare this instance.</summary>
		public override void Initialize() {
			// Ten columns. Source, Destination, Query and Other allow up to 4000 characters, and
			// both time columns are float columns.
			ColumnOffset		= 10;
			ColumnDefinitions	= new ColumnDefinition[0];

			this.Columns	= new EvdeFen.Sql.ColumnInfo[ColumnOffset + ColumnDefinitions.Length];

			this.Columns[ReplicateIdColumn]		= this.CreateStringColumn(ReplicateIdColumn, "ReplicateId", 255);
			this.Columns[SourceColumn]			= this.CreateStringColumn(SourceColumn, "Source", 4000);
			this.Columns[DestinationColumn]		= this.CreateStringColumn(DestinationColumn, "Destination", 4000);
			this.Columns[QueryColumn]			= this.CreateStringColumn(QueryColumn, "Query", 4000);
			this.Columns[LastModTimeColumn]		= this.CreateFloatColumn(LastModTimeColumn, "LastModTime");
			this.Columns[LastRunTimeColumn]		= this.CreateFloatColumn(LastRunTimeColumn, "LastRunTime");
			this.Columns[StatusColumn]			= this.CreateStringColumn(StatusColumn, "Status", 255);
			this.Columns[InfoColumn]			= this.CreateStringColumn(InfoColumn, "Info", 255);
			this.Columns[AffectedRowsColumn]	= this.CreateDoubleColumn(AffectedRowsColumn, "AffectedRows");
			this.Columns[OtherColumn]			= this.CreateStringColumn(OtherColumn, "Other", 4000);
			base.Initialize();
		}
		/// <summary>Return a table containing the requested results.</summary>
		/// <param name="dataAccess">The data access engine.</param>
		/// <param name="typedQuery">The query to process.</param>
		/// <param name="parameters">The parameters for the query.</param>
		/// <returns>A vector containing the matching rows.</returns>
		public override ItemList2<DataRow2> QueryRows(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlQueryStatement typedQuery, EvdeFen.Sql.QueryParameterCollection parameters) {
			// The connection is required here because StatusTable is created from it and from its
			// cache settings.
			ODataConnection2	connection		= (ODataConnection2)((MetadataConnection)dataAccess).GetConnection();
			// Only the Query filter is read. It holds replicate statement text rather than a
			// column value.
			string				query			= this.GetFilterValue(typedQuery, "Query", parameters);
			return GetSyncStatus(query, connection);
		}
		private ItemList2<DataRow2> GetSyncStatus(string filter, ODataConnection2 aConn) {
			ItemList2<DataRow2>	rtnRows	= new ItemList2<DataRow2>();

			EvdeFen.Sql.SqlReplicateStatement repStatement	= null;
			// The filter text is parsed with SqlParser, and its replicate statement is used. When
			// Nm holds for the filter, repStatement stays null.
			if (!StringUtil.Nm(filter))
				repStatement	= EvdeFen.Sql.SqlParser.Parse(filter).GetReplicate();

			// The StatusTable is created from the connection and its cache settings, then receives
			// the replicate statement, which may be null, before the first row is read.
			StatusTable enumer = StatusTable.S(aConn, aConn.GetCacheSettings());
			enumer.S(repStatement);

		  // Each pass of the loop reads one status entry and turns it into one row.
		  while (enumer.S()) {
				// Rows here come from DefaultSourceFactory and are filled by column name through
				// Lc, not by index. The names must therefore match those defined in Initialize.
				DataRow2	row	= DefaultSourceFactory.CreateDefaultSource();
				row.Lc("ReplicateId", enumer.B());
				row.Lc("Source", enumer.t());
				row.Lc("Destination", enumer.o());
				row.Lc("Query", enumer.f());
				// A null u() gives a null LastModTime. Otherwise the value is formatted as
				// "yyyy-MM-dd'T'HH:mm:ssZ", a different pattern from QueryStatsTable's StartTime.
				if (enumer.u() != null)
				  row.Lc("LastModTime", enumer.u().Oae("yyyy-MM-dd'T'HH:mm:ssZ"));
				else
					row.Lc("LastModTime", (string)null);
				// LastRunTime follows the same null rule and pattern as LastModTime, using K().
				if (enumer.K() != null)
				  row.Lc("LastRunTime", enumer.K().Oae("yyyy-MM-dd'T'HH:mm:ssZ"));
				else
					row.Lc("LastRunTime", (string)null);
				row.Lc("Status", enumer.g());
				row.Lc("Info", enumer.W());
				// y() is turned into text with "" +, like the other AffectedRows values.
				row.Lc("AffectedRows", "" + enumer.y());
				row.Lc("Other", enumer.C());
				rtnRows.Add(row);
			}

			return rtnRows;
		}
	}
	#endregion
}
