/*
 * Holds TableInfo entries ordered and matched by catalog, schema and table name, with the table
 * name as the lookup key. Each override of the base list forwards to a named helper that does the
 * work, so behaviour changes belong in the helpers. Index access goes through Y and name access
 * through X. The throw helpers raise ProviderException with code SqlException for a bad index or
 * name.
 */
namespace SqlFunctions {
	using System;
	using EvdeFen.Sql;
	internal partial class TableInfoCollection : ComparableList<TableInfo> {
		public TableInfoCollection(TableInfo[] tables):base(tables) {
		}

		public TableInfoCollection():base(new TableInfo [0]) {
		}

		public TableInfo GetAt(int index) {
			return Y(index);
		}

		public TableInfo GetByName(string s) {
			return X(s);
		}

		public TableInfo[] GetAll() {
			return (TableInfo[])this.items.ToArray();
		}

		/// <summary>
		/// Linear scan: builds a key from the three names and tests each entry with Compare. The
		/// first equal entry wins, an entry that throws during the test is skipped, and -1 means no
		/// match.
		/// </summary>
		public int FindTableIndex(string catalog, string schema, string table) {
			int rows = this.a();

			TableInfo key = new TableInfo (catalog, schema, table, null, null, null, false, null);
			for (int i = 0; i < rows; i++) {
				try {
					TableInfo ti = this.GetAt (i);
					if (this.Compare (key, ti) == 0) {
						return i;
					}
				} catch (Exception) {
				}
			}

			return -1;
		}

		public override string GetExtraInfo(int index, string name) { return GetExtraInfo5(index, name); }
		public string GetExtraInfo5(int index, string name) {
			return Y(index).GetExtraInfo(name);
		}
		
		public override string GetExtraInfo(string name, string name2) { return GetExtraInfo4(name, name2); }
		public string GetExtraInfo4(string name, string name2) {
			return X(name).GetExtraInfo(name2);
		}

		public override string[] GetExtraInfoArray(int index, string nm) { return GetExtraInfoNames(index, nm); }
		public string[] GetExtraInfoNames(int index, string nm) {
			return Y(index).ListExtraInfoNames();
		}
		
		public override string[] GetExtraInfoKeys(string name) { return GetExtraInfoNames(name); }
		public string[] GetExtraInfoNames(string name) {
			return X(name).ListExtraInfoNames();
		}
		   
		/// <summary>
		/// The default comparator.
		/// </summary>
		/// <param name="o1">TableInfo.</param>
		/// <param name="o2">TableInfo to compare.</param>
		public override int CompareItems(TableInfo o1, TableInfo o2) { return Compare(o1, o2); }
		/// <summary>
		/// Catalog decides first, then schema, then table name, each through r, and the first
		/// non-zero result is returned. If either argument is null the result is 0, so null
		/// compares equal to any entry.
		/// </summary>
		public int Compare(TableInfo o1, TableInfo o2) {
			if (o1 != null && o2 != null) {
				
				int cmp = this.r (o1.GetCatalogName (), o2.GetCatalogName ());
				if (cmp != 0) {
					return cmp;
				}
				
				cmp = this.r (o1.GetSchemaName (), o2.GetSchemaName ());
				if (cmp != 0) {
					return cmp;
				}
				
				return this.r (o1.GetTableName (), o2.GetTableName ());
			} 
			return 0;
		}
		        
		/// <summary>
		/// Return the lookup value associated with the input.
		/// </summary>
		/// <param name="o">TableInfo.</param>
		/// <returns>String table name.</returns>
		protected internal override string GetItemName(TableInfo o) { return GetKey(o); }
		protected internal String GetKey(TableInfo o) {
			return o.GetTableName ();
		}
		        
		protected internal override string GetItemValue(TableInfo o, String property) { return GetFieldValue(o, property); }
		/// <summary>
		/// Property names are tested with StringUtil2.ch. InternalTableName comes from extra info,
		/// and any unrecognised property falls back to the table name.
		/// </summary>
		protected internal String GetFieldValue(TableInfo o, String property) {
			if (StringUtil2.ch("CatalogName", property)) {
				return o.GetCatalogName();
			}
			if (StringUtil2.ch("SchemaName", property)) {
				return o.GetSchemaName();
			}
			if (StringUtil2.ch("TableName", property)) {
				return o.GetTableName();
			}
			if (StringUtil2.ch("InternalTableName", property)) {
				return o.GetExtraInfo("InternalTableName");
			}
			if (StringUtil2.ch("TableType", property)) {
				return o.GetTableType();
			}

			return o.GetTableName();
		}

		protected internal override bool MatchesCriteria(TableInfo info, int filterType, string value, string property) { return MatchesFilter(info, filterType, value, property); }
		/// <summary>
		/// Filter type 1001 ignores value and property and passes only tables that are not hidden.
		/// For the TableName property, a non-empty InternalTableName that satisfies the base check
		/// is enough. Otherwise the base check runs on the requested property, so a table can pass
		/// through either its visible or its internal name.
		/// </summary>
		protected internal bool MatchesFilter(TableInfo info, int filterType, string value, string property) {
			if(filterType == 1001) {
				return !(info.GetIsHidden());
			} else if(property != null && property.Equals("TableName")) {
				string internalName = info.GetExtraInfo("InternalTableName");
				if(internalName != null && internalName.Length > 0 && base.MatchesCriteria(info, filterType, value, "InternalTableName")) {
					return true;
				}
			}

			return (base.MatchesCriteria(info, filterType, value, property));
		}

		protected internal override void ThrowIndexOutOfRange(int index) { ThrowInvalidIndex(index); }
		protected internal void ThrowInvalidIndex(int index) {
			throw new ProviderException("SqlException", ErrorFactory2.b("Invalid table index [{0}].", index));
		}

		protected internal override void ThrowKeyNotFound(string name) { ThrowInvalidName(name); }
		protected internal void ThrowInvalidName(string name) {
			throw new ProviderException("SqlException", ErrorFactory2.b("Invalid table name '{0}'", name));
		}
	}
}
