/*
 * Holds SpParameterInfo entries for the column-info list base. It offers per-index accessors for
 * each parameter property, lookups by name, and ordering by parameter name. Its error messages
 * name the procedure of the first entry. FindParameterIndex searches by procedure and parameter
 * name, and IndexOfParameter runs that search with no procedure name.
 */
using EvdeFen.Sql;

namespace ODataProvider {
	internal class StoredProcedureParameterCollection : ColumnInfoList<SpParameterInfo> {
		public StoredProcedureParameterCollection() : base(new SpParameterInfo[0]) {
		}

		public StoredProcedureParameterCollection(SpParameterInfo[] parameters) : base(parameters) {
		}

		public SpParameterInfo GetParameterAt(int index) {
			return base.f(index);
		}

		public SpParameterInfo GetParameterByName(string name) {
			return this.o(name);
		}

		public string GetCatalogNameAt(int index) {
			return base.f(index).GetCatalogName();
		}

		public string GetSchemaNameAt(int index) {
			return base.f(index).GetSchemaName();
		}

		public string GetProcedureNameAt(int index) {
			return base.f(index).GetProcedureName();
		}

		public string GetParameterNameAt(int index) {
			return base.f(index).GetParameterName();
		}

		public int GetDataTypeAt(int index) {
			return base.f(index).GetDataType();
		}

		public int GetColumnSizeAt(int index) {
			return base.f(index).GetColumnSize();
		}

		public int GetParamTypeAt(int index) {
			return base.f(index).GetParamType();
		}

		public int GetOrdinalAt(int index) {
			return base.f(index).GetOrdinal();
		}

		public override string GetExtraInfo3(int index, string infoName) {
			return base.f(index).GetExtraInfo(infoName);
		}

		public override string GetExtraInfo2(string parameterName, string infoName) {
			return this.o(parameterName).GetExtraInfo(infoName);
		}

		public override string[] GetExtraInfoNames(int index, string name) {
			return base.f(index).ListExtraInfoNames();
		}

		public override string[] GetExtraInfoNamesByProcedure(string parameterName) {
			return this.o(parameterName).ListExtraInfoNames();
		}

		/// <summary>
		/// Null sorts first; otherwise only the parameter names are compared, through this.f.
		/// </summary>
		public override int Compare(SpParameterInfo left, SpParameterInfo right) {
			if (left == null) {
				if (right == null) {
					return 0;
				}
				return -1;
			} else if (right == null) {
				return 1;
			} else {
				return this.f(left.GetParameterName(), right.GetParameterName());
			}
		}

		/// <summary>
		/// Direction is returned as the decimal text of GetParamType, so 4 becomes "4"; a field
		/// name that matches none of the five falls back to the procedure name.
		/// </summary>
		protected internal override string GetFieldValue(SpParameterInfo parameter, string fieldName) {
			if (StringUtil.TL("CatalogName", fieldName)) {
				return parameter.GetCatalogName();
			}
			if (StringUtil.TL("SchemaName", fieldName)) {
				return parameter.GetSchemaName();
			}
			if (StringUtil.TL("ProcedureName", fieldName)) {
				return parameter.GetProcedureName();
			}
			if (StringUtil.TL("ColumnName", fieldName)) {
				return parameter.GetParameterName();
			}
			if (StringUtil.TL("Direction", fieldName)) {
				return "" + parameter.GetParamType();
			}
			return parameter.GetProcedureName();
		}

		/// <summary>
		/// Passes null as the procedure name, so the procedure test rests on StringUtil.Nm(null).
		/// </summary>
		public int IndexOfParameter(string parameterName) {
			return this.FindParameterIndex(null, parameterName);
		}

		/// <summary>
		/// Returns the first index whose entry passes both tests. The procedure test holds when
		/// StringUtil.Nm(procedureName) is true or StringUtil2.f matches the entry's procedure
		/// name. The parameter test needs a non-null parameterName that StringUtil2.f matches. An
		/// exception during the scan ends it and gives -1, as does no match.
		/// </summary>
		public int FindParameterIndex(string procedureName, string parameterName) {
			try {
				int num = this.t();
				for (int i = 0; i < num; i++) {
					SpParameterInfo spParameterInfo = base.f(i);
					if ((StringUtil.Nm(procedureName) || StringUtil2.f(procedureName, spParameterInfo.GetProcedureName())) && parameterName != null && StringUtil2.f(parameterName, spParameterInfo.GetParameterName())) {
						return i;
					}
				}
			} catch (System.Exception) {
			}
			return -1;
		}

		public SpParameterInfo[] GetAllParameters() {
			return this.O.H();
		}

		protected internal override string GetDisplayName(SpParameterInfo parameter) {
			return parameter.GetParameterName();
		}

		/// <summary>
		/// When this.t() is above 0, the message names the procedure of entry 0, e.g. "Invalid
		/// parameter index [7] for procedure 'P'."; otherwise the shorter message is used.
		/// </summary>
		protected internal override void ThrowInvalidIndex(int index) {
			if (this.t() > 0) {
				throw new ConnectorException("SqlException", ErrorFactory.m("Invalid parameter index [{0}] for procedure '{1}'.", new object[] {
					index,
					this.GetProcedureNameAt(0)
				}));
			}
			throw new ConnectorException("SqlException", ErrorFactory.m("Invalid parameter index [{0}].", new object[] {
				index
			}));
		}

		/// <summary>
		/// Chooses its message the same way as ThrowInvalidIndex, for a bad parameter name.
		/// </summary>
		protected internal override void ThrowInvalidName(string name) {
			if (this.t() > 0) {
				throw new ConnectorException("SqlException", ErrorFactory.m("Invalid parameter name '{0}' for procedure '{1}'", new object[] {
					name,
					this.GetProcedureNameAt(0)
				}));
			}
			throw new ConnectorException("SqlException", ErrorFactory.m("Invalid parameter name '{0}'.", new object[] {
				name
			}));
		}
	}
}
