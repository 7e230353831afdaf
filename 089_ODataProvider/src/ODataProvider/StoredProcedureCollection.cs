/*
 * Holds SpInfo entries for the column-info list base. It supports extra-info lookups by index or
 * procedure name, field access by column name, and ordering by catalog, schema and procedure name.
 * It also has a filter that can leave out hidden procedures and ConnectorException messages for a
 * bad index or name.
 */
using EvdeFen.Sql;

namespace ODataProvider {
	internal class StoredProcedureCollection : ColumnInfoList<SpInfo> {
		public StoredProcedureCollection(SpInfo[] procedures) : base(procedures) {
		}

		public StoredProcedureCollection() : base(new SpInfo[] {
		}) {
		}

		public SpInfo[] GetProcedures() {
			return this.O.H();
		}

		/// <summary>
		/// Index-based variants go through this.f(index) and name-based ones through
		/// this.o(procedureName); the entry's own extra info then answers the query.
		/// </summary>
		public override string GetExtraInfo5(int index, string infoName) {
			return this.f(index).GetExtraInfo(infoName);
		}

		public override string GetExtraInfo4(string procedureName, string infoName) {
			return this.o(procedureName).GetExtraInfo(infoName);
		}

		public override string[] GetExtraInfoNames(int index, string name) {
			return this.f(index).ListExtraInfoNames();
		}

		public override string[] GetExtraInfoNamesByProcedure(string procedureName) {
			return this.o(procedureName).ListExtraInfoNames();
		}

		/// <summary>
		/// Field names are tested with StringUtil.TL; a name that matches none of the four falls
		/// back to the procedure name, so "Remarks" gives the procedure name.
		/// </summary>
		protected internal override string GetFieldValue(SpInfo procedure, string fieldName) {
			if (StringUtil.TL("CatalogName", fieldName)) {
				return procedure.GetCatalogName();
			}
			if (StringUtil.TL("SchemaName", fieldName)) {
				return procedure.GetSchemaName();
			}
			if (StringUtil.TL("ProcedureName", fieldName)) {
				return procedure.GetProcedureName();
			}
			if (StringUtil.TL("ProcedureType", fieldName)) {
				return procedure.GetProcedureType();
			}
			return procedure.GetProcedureName();
		}

		/// <summary>
		/// Null sorts first; then catalog, schema and procedure name are compared in turn through
		/// this.f, and the first nonzero result decides.
		/// </summary>
		public override int Compare(SpInfo left, SpInfo right) {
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
				num = this.f(left.GetSchemaName(), right.GetSchemaName());
				if (num != 0) {
					return num;
				}
				return this.f(left.GetProcedureName(), right.GetProcedureName());
			}
		}

		protected internal override string GetDisplayName(SpInfo procedure) {
			return procedure.GetProcedureName();
		}

		protected internal override void ThrowInvalidIndex(int index) {
			throw new ConnectorException("SqlException", ErrorFactory.m("Invalid procedure index [{0}].", new object[] {
				index
			}));
		}

		protected internal override void ThrowInvalidName(string name) {
			throw new ConnectorException("SqlException", ErrorFactory.m("Invalid procedure name '{0}'", new object[] {
				name
			}));
		}

		/// <summary>
		/// Filter type 1001 keeps only procedures whose GetIsHidden is false; every other filter
		/// type is left to the base class.
		/// </summary>
		protected internal override bool ShouldInclude(SpInfo procedure, int filterType, string filterName, string filterValue) {
			if (filterType == 1001) {
				return !procedure.GetIsHidden();
			}
			return base.ShouldInclude(procedure, filterType, filterName, filterValue);
		}
	}
}
