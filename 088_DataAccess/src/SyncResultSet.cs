/*
 * Presents a flashback result in a sync layout: the query's columns, relabelled and retyped from
 * table columns, plus synthetic marker columns. GetMetadata builds this layout on its first call.
 * It records where the start, active, operation, end and version columns sit and fills columnMap,
 * which the typed GetValue uses to turn an outer column index into a position in the wrapped
 * ColumnMappedResultSet. GetMetadata must therefore run before that GetValue. The two flags from
 * ActiveRowsFlashback choose which markers appear, and the query must supply the matching aliases.
 */
namespace DataAccess {
	using ColumnInfo = EvdeFen.Sql.ColumnInfo;
	using IResultSet = EvdeFen.Sql.IResultSet;
	using MetaInfo = EvdeFen.Sql.MetaInfo;
	using QueryParameter = EvdeFen.Sql.QueryParameter;

	/// <summary>
	/// IResultSet implementation for Flashback queries that have versions and the appropriate operations metadata
	/// </summary>
	internal sealed class SyncResultSet: IResultSet {

		private ColumnMappedResultSet results;
		private MetaInfo[] metadata;
		private int[] columnMap;
		private bool wantsOperations;
		private bool wantsFullWatch;
		/// <summary>
		/// Positions of marker columns in the outer layout; they stay -1 until GetMetadata finds
		/// them.
		/// </summary>
		internal int activeOrdinal;
		internal int startOrdinal;
		internal int endOrdinal;
		internal int operationOrdinal;
		internal int versionOrdinal;

		public SyncResultSet(ColumnMappedResultSet results, bool wantsOperations, bool wantsFullWatch) {
			this.activeOrdinal = -1;
			this.startOrdinal = -1;
			this.endOrdinal = -1;
			this.operationOrdinal = -1;
			this.versionOrdinal = -1;
			this.wantsOperations = wantsOperations;
			this.wantsFullWatch = wantsFullWatch;
			this.results = results;
		}

		public bool Previous() {
			return this.results.Previous();
		}

		public bool Next() {
			return this.results.Next();
		}

		public bool Absolute(int row) {
			return this.results.Absolute(row);
		}

		public void Close() {
			if (this.results != null)
				this.results.Close();
		}

		public ColumnInfo[] GetMetadata() {
			if (this.metadata == null) {
				// The first column supplies the catalog, schema, table and alias for every
				// synthetic column, so the wrapped result needs at least one column.
				ColumnInfo[] infoCols = this.results.GetMetadata();
				string catalog = infoCols [ 0 ].GetCatalogName();
				string schema = infoCols [ 0 ].GetSchemaName();
				string table = infoCols [ 0 ].GetTableName();
				string tableAlias = infoCols [ 0 ].GetTableAlias();

				int cols;
				int infoColumnCount;
				// Extra slots per mode: full watch adds one (version), operations adds two (end
				// and version), and the default adds one (end). Example: 5 query columns give 6, 7
				// and 6 slots.
				if (this.wantsFullWatch) {
					cols = infoCols.Length + 1;
					infoColumnCount = infoCols.Length + 1;
				} else if (this.wantsOperations) {
					cols = infoCols.Length + 2;
					infoColumnCount = infoCols.Length + 2;
				} else {
					cols = infoCols.Length + 1;
					infoColumnCount = infoCols.Length + 1;
				}

				metadata = new MetaInfo[cols];
				columnMap = new int[infoColumnCount];

				int i;

				if (this.wantsFullWatch) {
					// The single extra slot becomes _cdatasync_version; its columnMap entry is set
					// below to the query column named by ScnColumn or "version".
					versionOrdinal = cols - 1;

					// Set up column info to include start, operation, and version columns
					for (i = 0; i < infoCols.Length; i++) {
						metadata[i] = CloneColumnInfoWithNewTable(infoCols[i], catalog, schema, table, tableAlias);

						if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), "_cdatasync_start")) {
							startOrdinal = i;
						} else if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), "_cdatasync_operation")) {
							operationOrdinal = i;
						} else if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), LogMinerReaderBase.ScnColumn) || StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), "version")) {
							columnMap[versionOrdinal] = i;
						}

						// Each name comes from infoCols itself, so the loop finds it. columnMap[i]
						// becomes the first query column with that name, normally i, and the
						// relabelled entry is replaced with CreateOverrideMetaInfo metadata.
						for (int j = 0; j < infoCols.Length; j++) {
							if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), infoCols[j].GetColumnName())) {
								//same columns
								columnMap[i] = j;
								metadata[i] = CloneColumnInfo(infoCols[j]);
								break;
							}
						}
					}

					// The start column gets fixed metadata with type code 6. The query must
					// include _cdatasync_start and _cdatasync_operation, otherwise their ordinals
					// stay -1 and these assignments index out of range.
					metadata[startOrdinal] = new MetaInfo(
						startOrdinal,
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_start",
						"_cdatasync_start",
						6,
						0,
						2,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
					metadata[operationOrdinal] = new MetaInfo(
						operationOrdinal,
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_operation",
						"_cdatasync_operation",
						16,
						0,
						100,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
					// The version slot reports the query column's position as its ordinal and
					// reads from that position through columnMap. The version value therefore
					// appears both under its own name and as _cdatasync_version, here with type
					// code 16.
					metadata[versionOrdinal] = new MetaInfo(
						columnMap[versionOrdinal],
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_version",
						"_cdatasync_version",
						16,
						0,
						100,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
				} else if (this.wantsOperations) {
					// Set up column info to include active, start, end, operation, and version columns
					endOrdinal = infoCols.Length;
					versionOrdinal = infoCols.Length + 1;
					for (i = 0; i < infoCols.Length; i++) {
						metadata[i] = CloneColumnInfoWithNewTable(infoCols[i], catalog, schema, table, tableAlias);

						if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), "_cdatasync_start")) {
							startOrdinal = i;
						} else if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), "_cdatasync_active")) {
							activeOrdinal = i;
						} else if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), "_cdatasync_operation")) {
							operationOrdinal = i;
						} else if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), LogMinerReaderBase.ScnColumn) || StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), "version")) {
							columnMap[versionOrdinal] = i;
						}

						for (int j = 0; j < infoCols.Length; j++) {
							if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), infoCols[j].GetColumnName())) {
								//same
								columnMap[i] = j;
								metadata[i] = CloneColumnInfo(infoCols[j]);
								break;
							}
						}
					}

					// -1 marks the end slot as having no source; the typed GetValue returns null
					// for this index before consulting columnMap.
					columnMap[endOrdinal] = -1;

					// Operations mode needs _cdatasync_active, _cdatasync_start and
					// _cdatasync_operation in the query; the active flag is given type code 3.
					metadata[activeOrdinal] = new MetaInfo(
						activeOrdinal,
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_active",
						"_cdatasync_active",
						3,
						0,
						5,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
					metadata[startOrdinal] = new MetaInfo(
						startOrdinal,
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_start",
						"_cdatasync_start",
						6,
						0,
						2,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
					metadata[endOrdinal] = new MetaInfo(
						endOrdinal,
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_end",
						"_cdatasync_end",
						6,
						0,
						2,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
					metadata[operationOrdinal] = new MetaInfo(
						operationOrdinal,
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_operation",
						"_cdatasync_operation",
						16,
						0,
						100,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
					metadata[versionOrdinal] = new MetaInfo(
						columnMap[versionOrdinal],
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_version",
						"_cdatasync_version",
						16,
						0,
						100,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
				} else {
					// Set up column info to include active, start, and end columns
					for (i = 0; i < infoCols.Length; i++) {
						// The default mode looks only for start and active; any operation or
						// version columns pass through as ordinary columns.
						metadata[i] = CloneColumnInfoWithNewTable(infoCols[i], catalog, schema, table, tableAlias);

						if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), "_cdatasync_start")) {
							startOrdinal = i;
						} else if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), "_cdatasync_active")) {
							activeOrdinal = i;
						}

						for (int j = 0; j < infoCols.Length; j++) {
							if (StringUtil.EqualsIgnoreCase(metadata[i].GetColumnName(), infoCols[j].GetColumnName())) {
								//same columns
								columnMap[i] = j;
								metadata[i] = CloneColumnInfo(infoCols[j]);
								break;
							}
						}
					}
					// End takes the single extra slot.
					endOrdinal = infoCols.Length;
					columnMap[endOrdinal] = -1;

					metadata[activeOrdinal] = new MetaInfo(
						activeOrdinal,
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_active",
						"_cdatasync_active",
						3,
						0,
						5,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
					metadata[startOrdinal] = new MetaInfo(
						startOrdinal,
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_start",
						"_cdatasync_start",
						6,
						0,
						2,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
					metadata[endOrdinal] = new MetaInfo(
						endOrdinal,
						catalog,
						schema,
						table,
						tableAlias,
						"_cdatasync_end",
						"_cdatasync_end",
						6,
						0,
						2,
						0,
						0,
						false,
						false,
						false,
						true,
						false,
						false,
						false,
						null,
						null,
						null
					);
				}
			}
			return this.metadata;
		}

		/// <summary>
		/// Unlike the typed overload, this passes the index straight through, without columnMap or
		/// the end-slot check, and converts using the wrapped result's own metadata type.
		/// </summary>
		public object GetValue(int columnIndex) {
			return this.results.GetValue(columnIndex);
		}

		/// <summary>
		/// Example: in operations mode with 5 query columns, index 5 (end) returns null, index 6
		/// (version) reads the query's version column through columnMap, and indexes 0 to 4 read
		/// their mapped positions.
		/// </summary>
		public object GetValue(int columnIndex, int targetSqlType) {
			if (columnIndex == endOrdinal)
				return null;
			else
				return this.results.GetValue(this.columnMap[columnIndex], targetSqlType);
		}

		/// <summary>
		/// Reports zero until GetMetadata has built the layout.
		/// </summary>
		public int GetColumnCount() {
			if (this.metadata != null)
				return this.metadata.Length;
			else
				return 0;
		}

		public int GetRowsAffected() {
			return this.results.GetRowsAffected();
		}

		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher) {
			this.results.AddNextPageWatcher(watcher);
		}

		/// <summary>
		/// Both helpers delegate to ColumnMappedResultSet, so data and marker columns get the same
		/// metadata rules, including the default precision for type-7 columns.
		/// </summary>
		private MetaInfo CloneColumnInfo(ColumnInfo column) {
			return this.results.CreateOverrideMetaInfo(column);
		}

		private MetaInfo CloneColumnInfoWithNewTable(ColumnInfo column, string catalog, string schema, string table, string tableAlias) {
			return this.results.CreateMetaInfo(column, catalog, schema, table, tableAlias);
		}
	}
}
