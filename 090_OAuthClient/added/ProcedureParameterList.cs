// Copy of src/_Dddg.cs's ProcedureParameterList (the parameters of a stored procedure), which RESTCommand and
// ProcedureStatement name; to delete when src/_Dddg.cs builds. Only the members that the build calls are kept (GetAllParameters, which gives EmptyArrays.S(),
// a helper that no part holds, is among those left out).
using MelmeTro;

namespace OAuthClient
{
	internal class ProcedureParameterList : IndexedList<EvdeFen.Sql.SpParameterInfo>
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="parameters"></param>
		public ProcedureParameterList(EvdeFen.Sql.SpParameterInfo[] parameters) : base(parameters)
		{
		}

		/// <summary>
		/// 返回 过程 名
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetProcedureNameAt(int index)
		{
			return base.S(index).GetProcedureName();
		}

		/// <summary>
		/// Null sorts first. Parameters are ordered by parameter name only.
		/// </summary>
		public override int Compare(EvdeFen.Sql.SpParameterInfo left, EvdeFen.Sql.SpParameterInfo right) { return CompareParameters(left, right); }
		public int CompareParameters(EvdeFen.Sql.SpParameterInfo left, EvdeFen.Sql.SpParameterInfo right)
		{
			int result;
			if (left == null)
			{
				if (right == null)
				{
					result = 0;
				}
				else
				{
					result = -1;
				}
			}
			else if (right != null)
			{
				result = base.r(left.GetParameterName(), right.GetParameterName());
			}
			else
			{
				result = 1;
			}
			return result;
		}

		protected internal override string GetField(EvdeFen.Sql.SpParameterInfo parameter, string fieldName) { return GetParameterField(parameter, fieldName); }
		protected internal string GetParameterField(EvdeFen.Sql.SpParameterInfo parameter, string fieldName)
		{
			if (StringUtil2.kC("CatalogName", fieldName))
			{
				return parameter.GetCatalogName();
			}
			if (StringUtil2.kC("SchemaName", fieldName))
			{
				return parameter.GetSchemaName();
			}
			if (StringUtil2.kC("ProcedureName", fieldName))
			{
				return parameter.GetProcedureName();
			}
			if (StringUtil2.kC("ColumnName", fieldName))
			{
				return parameter.GetParameterName();
			}
			// The direction is returned as its numeric value written as text.
			if (StringUtil2.kC("Direction", fieldName))
			{
				return string.Concat(parameter.GetParamType());
			}
			// Unknown field names fall back to the procedure name.
			return parameter.GetProcedureName();
		}

		protected internal override string GetKey(EvdeFen.Sql.SpParameterInfo parameter) { return GetParameterKey(parameter); }
		protected internal string GetParameterKey(EvdeFen.Sql.SpParameterInfo parameter)
		{
			return parameter.GetParameterName();
		}

		/// <summary>
		/// When the list has entries, the message names the procedure of the first entry, since all
		/// entries are expected to belong to one procedure.
		/// </summary>
		protected internal override void ThrowInvalidIndex(int index) { ThrowInvalidParameterIndex(index); }
		protected internal void ThrowInvalidParameterIndex(int index)
		{
			if (this.D() > 0)
			{
				throw new MIRORELException("SqlException", ErrorFactory.c("Invalid parameter index [{0}] for procedure '{1}'.", new object[]
				{
					index,
					this.GetProcedureNameAt(0)
				}));
			}
			throw new MIRORELException("SqlException", ErrorFactory.c("Invalid parameter index [{0}].", new object[]
			{
				index
			}));
		}

		protected internal override void ThrowInvalidName(string name) { ThrowInvalidParameterName(name); }
		protected internal void ThrowInvalidParameterName(string name)
		{
			if (this.D() > 0)
			{
				throw new MIRORELException("SqlException", ErrorFactory.c("Invalid parameter name '{0}' for procedure '{1}'", new object[]
				{
					name,
					this.GetProcedureNameAt(0)
				}));
			}
			throw new MIRORELException("SqlException", ErrorFactory.c("Invalid parameter name '{0}'.", new object[]
			{
				name
			}));
		}
	}
}
