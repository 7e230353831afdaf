// Copy of src/_Dddg.cs's ProcedureParameterList (the parameters of a stored procedure), which RESTCommand and
// ProcedureStatement name; to delete when src/_Dddg.cs builds. GetAllParameters is left out: it gives EmptyArrays.S(),
// a helper that no part holds and whose result its callers do not settle.
using MelmeTro;

namespace OAuthClient
{
	internal class ProcedureParameterList : IndexedList<EvdeFen.Sql.SpParameterInfo>
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public ProcedureParameterList() : base(new EvdeFen.Sql.SpParameterInfo[0])
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="parameters"></param>
		public ProcedureParameterList(EvdeFen.Sql.SpParameterInfo[] parameters) : base(parameters)
		{
		}

		/// <summary>
		/// 返回 SpParameterInfo
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public EvdeFen.Sql.SpParameterInfo GetParameterInfo(int index)
		{
			return base.S(index);
		}

		/// <summary>
		/// 返回 目录 名
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetCatalogNameAt(int index)
		{
			return base.S(index).GetCatalogName();
		}

		/// <summary>
		/// 返回 模式 名
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetSchemaNameAt(int index)
		{
			return base.S(index).GetSchemaName();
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
		/// 返回 参数 名
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetParameterNameAt(int index)
		{
			return base.S(index).GetParameterName();
		}

		/// <summary>
		/// 返回 EvdeFen.Sql 的 数据类型
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int GetDataTypeAt(int index)
		{
			return base.S(index).GetDataType();
		}

		/// <summary>
		/// 返回 长度
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int GetColumnSizeAt(int index)
		{
			return base.S(index).GetColumnSize();
		}

		/// <summary>
		/// 返回 方向
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int GetParamTypeAt(int index)
		{
			return base.S(index).GetParamType();
		}

		/// <summary>
		/// 返回 序号
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int GetOrdinalAt(int index)
		{
			return base.S(index).GetOrdinal();
		}

		/// <summary>
		/// 获得指定 名 的值
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetExtraInfoByIndex(int index, string name)
		{
			return base.S(index).GetExtraInfo(name);
		}

		/// <summary>
		/// 获得指定 名 的值
		/// </summary>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public string GetExtraInfoByName(string parameterName, string name)
		{
			return this.N(parameterName).GetExtraInfo(name);
		}

		/// <summary>
		/// 获得在索引中的指定参数对应的 名 名字的列表
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string[] ListExtraInfoNamesByIndex(int index, string name)
		{
			return base.S(index).ListExtraInfoNames();
		}

		/// <summary>
		/// 获得指定名称索引中对应的存储过程参数的值名的名字列表
		/// </summary>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public string[] ListExtraInfoNamesByName(string parameterName)
		{
			return this.N(parameterName).ListExtraInfoNames();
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

		/// <summary>
		/// 查找参数位置
		/// </summary>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public int FindParameterIndex(string parameterName)
		{
			return this.FindParameterIndexIn(null, parameterName);
		}

		/// <summary>
		/// 查找存储过程中指定参数位置
		/// </summary>
		/// <param name="procedureName"></param>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public int FindParameterIndexIn(string procedureName, string parameterName)
		{
			try
			{
				for (int i = 0; i < base.D(); i++)
				{
					EvdeFen.Sql.SpParameterInfo spParameterInfo = base.S(i);
					if (StringUtil2.Tk(procedureName) || StringHelper.i(procedureName, spParameterInfo.GetProcedureName()))
					{
						if (parameterName != null)
						{
							if (StringHelper.i(parameterName, spParameterInfo.GetParameterName()))
							{
								return i;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return -1;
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
