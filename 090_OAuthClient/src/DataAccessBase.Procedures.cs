// 087's RealDbDataAccessBase (SqlFunctions/RealDbDataAccessBase.cs), the stored-procedure part of ExecuteQuery: the
// procedure's declared parameters (GetProcedureParameters over 087's DataRowCursor), the caller's values put in their
// order (ValidateStoredProcedureParameters), their binding (AddStoredProcedureParameter) and 087's MultipleResultSet3,
// the results and output values of a call (in 087's default load mode: the output values read from the command).
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace OAuthClient
{
	internal abstract partial class DataAccessBase
	{
		// 087's RealDbDataAccessBase.ExecuteQuery, its stored-procedure call: the parameters bound in the procedure's order,
		// a caller's return value first.
		protected internal IResultSet ExecuteProcedure(DbCommand command, SQLQuery query, QueryParameterCollection parameters)
		{
			if (query.GetCommandType() == 4)
			{
				command.CommandType = CommandType.StoredProcedure;
			}
			if (parameters != null && parameters.Size() > 0)
			{
				int index = 0;
				SpParameterInfo[] declared = GetStoredProcedureParameters(query, parameters);
				for (int i = 0; i < parameters.Size(); i++)
				{
					QueryParameter parameter = parameters.Get(i);
					if ("RETURN_VALUE".Equals(parameter.GetName()) && (parameter.GetDirection() == 3 || parameter.GetDirection() == 1))
					{
						AddStoredProcedureParameter(command, parameter, null, ++index);
					}
				}
				for (int i = 0; i < parameters.Size(); i++)
				{
					QueryParameter parameter = parameters.Get(i);
					if (!"RETURN_VALUE".Equals(parameter.GetName()) || (parameter.GetDirection() != 3 && parameter.GetDirection() != 1))
					{
						AddStoredProcedureParameter(command, parameter, declared[i], ++index);
					}
				}
			}
			return new MultipleResultSet3(command, parameters, this);
		}

		// 087's RealDbDataAccessBase.ValidateStoredProcedureParameters: the procedure's declared parameters with the
		// caller's values, by position when no value is named, else by name.
		protected internal QueryParameterCollection ValidateStoredProcedureParameters(string sql, QueryParameterCollection parameters)
		{
			SqlTable procedure = SqlTableParser.ParseTable(new SqlTokenizer(sql));
			SpParameterInfo[] declared = GetProcedureParameters(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName());
			bool positional = true;
			for (int i = 0; parameters != null && i < parameters.Size(); i++)
			{
				if (!StringUtil2.Tk(parameters.Get(i).GetName()))
				{
					positional = false;
					break;
				}
			}
			bool hasReturnValue = declared.Length > 0 && string.Equals(declared[0].GetParameterName(), "RETURN_VALUE", StringComparison.OrdinalIgnoreCase) && declared[0].GetParamType() == 5;
			QueryParameterCollection result = new QueryParameterCollection();
			for (int i = 0; i < declared.Length; i++)
			{
				object value = null;
				if (declared[i].GetParamType() == 2 || declared[i].GetParamType() == 1)
				{
					int position = hasReturnValue ? i - 1 : i;
					QueryParameter given = positional ? (parameters != null && position >= 0 && position < parameters.Size() ? parameters.Get(position) : null) : FindParameter(parameters, declared[i].GetParameterName());
					value = given == null ? null : given.GetOriginalValue();
				}
				QueryParameter parameter = new QueryParameter(declared[i].GetParameterName(), value);
				parameter.SetDirection(ToParameterDirection(declared[i].GetParamType()));
				parameter.SetDataType(declared[i].GetDataType());
				result.Add(parameter);
			}
			if (!hasReturnValue)
			{
				QueryParameter returnValue = FindParameter(parameters, "RETURN_VALUE");
				if (returnValue != null && (returnValue.GetDirection() == 3 || returnValue.GetDirection() == 1))
				{
					result.Add(returnValue);
				}
			}
			return result;
		}

		// 087's RealDbDataAccessBase.FindParameter: by name without case, a leading "@" aside.
		private static QueryParameter FindParameter(QueryParameterCollection parameters, string name)
		{
			for (int i = 0; parameters != null && i < parameters.Size(); i++)
			{
				string given = parameters.Get(i).GetName();
				if (string.Equals(given, name, StringComparison.OrdinalIgnoreCase) || (!StringUtil2.Tk(given) && given.StartsWith("@") && string.Equals(given.TrimStart('@'), name, StringComparison.OrdinalIgnoreCase)))
				{
					return parameters.Get(i);
				}
			}
			return null;
		}

		// 087's RealDbDataAccessBase.ToParameterDirection: a declared parameter's kind as a direction.
		private static int ToParameterDirection(int kind) => kind == 2 ? 2 : kind == 4 ? 1 : kind == 5 ? 3 : 0;

		// 087's RealDbDataAccessBase.GetStoredProcedureParameters: the declared parameters of the called procedure, one
		// slot per given parameter when they are not checked.
		private SpParameterInfo[] GetStoredProcedureParameters(SQLQuery query, QueryParameterCollection parameters)
		{
			if (!StringUtil2.kd(hh("validatestoredprocedureparameters"), true))
			{
				return new SpParameterInfo[parameters.Size()];
			}
			SqlParser parser = query.GetQuery();
			SqlTable procedure = query.GetCommandType() == 4 ? SqlTableParser.ParseTable(new SqlTokenizer(parser.GetOriginal())) : parser.GetExec() != null ? parser.GetExec().GetTable() : parser.GetCallable() != null ? parser.GetCallable().GetTable() : null;
			return procedure != null ? GetProcedureParameters(procedure.GetCatalog(), procedure.GetSchema(), procedure.GetName()) : new SpParameterInfo[parameters.Size()];
		}

		// 087's RealDbDataAccessBase.AddStoredProcedureParameter: named by the caller, else the declaration, else "p" and its
		// position; sized by the declaration, else unbounded.
		protected internal virtual void AddStoredProcedureParameter(DbCommand command, QueryParameter parameter, SpParameterInfo declared, int index)
		{
			Y(string.Format("Invoking addSPParam. Name:{0}, Value:{1}", parameter.GetName(), parameter.GetValueAsString()), amf);
			string name = parameter.GetName();
			if (StringUtil2.Tk(name) && declared != null)
			{
				name = declared.GetParameterName();
			}
			if (StringUtil2.Tk(name))
			{
				name = "p" + index;
			}
			if (StringUtil2.Tk(parameter.GetName()))
			{
				parameter.SetName(name);
			}
			DbType dbType = MapDbType((DbType)parameter.GetDataType());
			AddCommandParameter(command, index, name, (int)dbType, ConvertParameterValue(parameter, (int)dbType), parameter.GetDirection());
			command.Parameters[command.Parameters.Count - 1].Size = declared != null ? declared.GetColumnSize() : int.MaxValue;
		}

		// 087's RealDbDataAccessBase.GetProcedureParameters (the ProcedureParameters schema collection).
		public virtual SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			Us();
			Y(string.Format("Invoking getProcedureParameters({0}, {1}, {2})", catalog, schema, procedure), amf);
			RecordReader reader = new RecordReader(anr.GetSchema("ProcedureParameters", new string[] { catalog, schema, procedure }));
			ItemList<SpParameterInfo> result = new ItemList<SpParameterInfo>();
			while (reader.E())
			{
				SpParameterInfo info = ReadProcedureParameterInfo(reader, GetDatabaseName(reader), schema, procedure);
				if (info != null)
				{
					Y(string.Format("SpParameterInfo SpName:{0}, Name:{1}, TypeName:{2}, TypeCode:{3}", info.GetProcedureName(), info.GetParameterName(), info.GetDataTypeName(), info.GetDataType()), amf);
					result.Add(info);
				}
			}
			Y("Success getProcedureParameters. Count:" + result.Count, amf);
			return result.ToArray();
		}

		// 087's RealDbDataAccessBase.GetProcedureCatalog, under PostgreSqlProvider's name.
		protected internal virtual string GetDatabaseName(RecordReader reader) => reader.q("specific_catalog");

		// 087's RealDbDataAccessBase.ReadProcedureParameterInfo: a row of the information schema's parameters (the size the
		// first precision given, else 2000; a bit of size 1; the precision the size).
		protected internal virtual SpParameterInfo ReadProcedureParameterInfo(RecordReader reader, string catalog, string schema, string procedure)
		{
			string name = reader.q("specific_name");
			if (StringUtil2.Tk(name))
			{
				name = reader.q("PROCEDURE_NAME");
			}
			schema = reader.q("specific_schema", schema);
			string parameter = reader.q("parameter_name");
			int type = GetNativeTypeCode(reader.q("data_type"));
			int size = type == 3 ? 1 : reader.W("datetime_precision", reader.W("numeric_precision", reader.W("character_maximum_length", 2000)));
			return new SpParameterInfo(reader.W("ordinal_position"), string.Format("[{0}].[{1}].[{2}].[@{3}]", catalog, schema, name, parameter), catalog, schema, name, parameter, GetParameterDirection(reader.q("parameter_mode")), type, size, size, reader.W("numeric_scale"), false, false, SqlTypeTable.CodeToTypeName(type), null, null);
		}

		// 087's RealDbDataAccessBase.GetParameterDirection: IN 1, OUT 4, INOUT or IN/OUT 2, else 0.
		protected internal virtual int GetParameterDirection(string mode)
		{
			switch ((mode ?? "").ToUpperInvariant())
			{
				case "IN": return 1;
				case "OUT": return 4;
				case "INOUT":
				case "IN/OUT": return 2;
			}
			return 0;
		}

		// 087's RealDbDataAccessBase.RewriteStoredProcedureText, under the name its subclasses override.
		protected internal virtual string FormatQuery(string query, QueryParameterCollection parameters) => query;
	}

	// 087's MultipleResultSet3: the result sets of a procedure call one after another, its output parameters and return value.
	internal class MultipleResultSet3 : IResultSet, ISPResultSet, IMultipleResultSet
	{
		private readonly DbCommand command;
		private readonly DataAccessBase access;
		private DbDataReader reader;
		private DataReaderResultSet current;
		private readonly SpParameterInfo[] outputParameters;
		private readonly int rowsAffected = -1;
		private readonly ColumnValueConverter converter = new ColumnValueConverter(null);

		// 087's MultipleResultSet3(command, parameters, access): the command run, its first result open.
		public MultipleResultSet3(DbCommand command, QueryParameterCollection parameters, DataAccessBase access)
		{
			this.command = command;
			this.access = access;
			reader = command.ExecuteReader();
			if (reader.FieldCount > 0)
			{
				current = new DataReaderResultSet(null, reader, null, -1, access);
			}
			else
			{
				rowsAffected = reader.RecordsAffected;
			}
			ItemList<SpParameterInfo> outputs = new ItemList<SpParameterInfo>();
			for (int i = 0; parameters != null && i < parameters.Size(); i++)
			{
				QueryParameter parameter = parameters.Get(i);
				if (parameter.GetDirection() == 0 || (parameter.GetDirection() == 3 && !string.Equals(parameter.GetName(), "RETURN_VALUE", StringComparison.OrdinalIgnoreCase)))
				{
					continue;
				}
				int type = parameter.GetDataType();
				outputs.Add(new SpParameterInfo(i + 1, parameter.GetName(), null, null, null, parameter.GetName(), parameter.GetDirection(), type, 2000, 2000, 0, true, false, SqlTypeTable.CodeToTypeName(type), null, null));
			}
			outputParameters = outputs.ToArray();
		}

		public bool Previous() => current != null && current.Previous();
		public bool Next() => current != null && current.Next();
		public bool Absolute(int row) => current != null && current.Absolute(row);

		public void Close()
		{
			current?.Close();
			reader?.Close();
			try { command?.Dispose(); }
			catch (Exception) { }
		}

		public ColumnInfo[] GetMetadata() => current?.GetMetadata();
		public object GetValue(int column) => current.GetValue(column);
		public object GetValue(int column, int type) => current.GetValue(column, type);
		public int GetColumnCount() => current != null ? current.GetColumnCount() : 0;
		public int GetRowsAffected() => current != null ? current.GetRowsAffected() : rowsAffected;
		public void AddNextPageWatcher(INextPageWatcher watcher) { }

		public bool NextResult()
		{
			current = reader != null && reader.NextResult() ? new DataReaderResultSet(null, reader, null, -1, access) : null;
			return current != null;
		}

		public bool IsSPResult() => false;

		public SpParameterInfo[] GetOutputParameters() => outputParameters;

		public object GetOutputValue(string name, int type) => ConvertOutputValue(command.Parameters[name].Value, type);

		public object GetReturnValue(int type)
		{
			object value = null;
			foreach (DbParameter parameter in command.Parameters)
			{
				if (parameter.Direction == ParameterDirection.ReturnValue)
				{
					value = parameter.Value;
				}
			}
			return ConvertOutputValue(value, type);
		}

		// 087's MultipleResultSet3.ConvertOutputValue: a date as 090's DateParser (087's DateValue); as given (-99), as text, else
		// the text in the type (no rounding of a decimal: 087's default scale of a type is not held here).
		private object ConvertOutputValue(object value, int type)
		{
			if (value is DateTime)
			{
				value = new DateParser((DateTime)value);
			}
			if (type == -99)
			{
				return value;
			}
			string text = value == null || value == DBNull.Value ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			return type == 16 ? text : converter.ConvertValue(text, type, -1);
		}
	}
}
