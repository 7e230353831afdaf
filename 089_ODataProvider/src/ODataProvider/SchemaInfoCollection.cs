/*
 * Holds SchemaInfo entries for the column-info list base. It orders entries by catalog, then
 * schema, looks up an index by catalog and schema names, and reads fields by the names
 * "CatalogName" and "SchemaName".
 */
using EvdeFen.Sql;

namespace ODataProvider {
	internal class SchemaInfoCollection : ColumnInfoList<SchemaInfo> {
		public SchemaInfoCollection(SchemaInfo[] schemas) : base(schemas) {
		}

		public SchemaInfoCollection() : base(new SchemaInfo[] {
		}) {
		}

		public SchemaInfo GetSchemaAt(int index) {
			return this.f(index);
		}

		public SchemaInfo[] GetAllSchemas() {
			return this.O.H();
		}

		/// <summary>
		/// Scans the entries in order and returns the first index whose catalog and schema names
		/// both pass StringUtil.TL. An exception for one entry only skips that entry, and no match
		/// gives -1.
		/// </summary>
		public int FindSchemaIndex(string catalogName, string schemaName) {
			int num = this.t();
			for (int i = 0; i < num; i++) {
				try {
					SchemaInfo schemaInfo = this.GetSchemaAt(i);
					if (StringUtil.TL(catalogName, schemaInfo.GetCatalogName()) && StringUtil.TL(schemaName, schemaInfo.GetSchemaName())) {
						return i;
					}
				} catch (System.Exception) {
				}
			}
			return -1;
		}

		/// <summary>
		/// Null sorts before any entry; otherwise the catalog names decide, then the schema names.
		/// </summary>
		public override int Compare(SchemaInfo left, SchemaInfo right) {
			if (left == null) {
				if (right == null) {
					return 0;
				}
				return -1;
			} else {
				if (right == null) {
					return 1;
				}
				int num = this.f(left.GetCatalogName(), right.GetCatalogName());
				if (num != 0) {
					return num;
				}
				return this.f(left.GetSchemaName(), right.GetSchemaName());
			}
		}

		protected internal override string GetDisplayName(SchemaInfo schema) {
			return schema.GetSchemaName();
		}

		/// <summary>
		/// Any field name other than the two recognised ones gives "".
		/// </summary>
		protected internal override string GetFieldValue(SchemaInfo schema, string fieldName) {
			if (StringUtil.TL("CatalogName", fieldName)) {
				return schema.GetCatalogName();
			}
			if (StringUtil.TL("SchemaName", fieldName)) {
				return schema.GetSchemaName();
			}
			return "";
		}
	}
}
