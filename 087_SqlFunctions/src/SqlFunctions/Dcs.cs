/*
 * Runs a table-valued function whose first argument names a stored procedure. QueryExecutorBase
 * holds the connection given at construction, plus the parameters and parsed query set through
 * SetParameters and SetQuery. SetQuery must be called before Execute, because argument parsing
 * reads Query. ExecSpQueryExecutor resolves the procedure from argument 0. It then either
 * describes the selected columns from the procedure's parameter metadata, or builds a CALL
 * statement with one placeholder per remaining argument and runs it with the evaluated values.
 */
namespace SqlFunctions {
	using System;
	using EvdeFen.Sql;
	
	internal abstract class QueryExecutorBase {
		protected internal ProviderConnection2 Connection;
		protected internal QueryParameterCollection Parameters;
		protected internal SQLQuery Query;

		public abstract IResultSet Execute(int fetchs);

		public QueryExecutorBase(ProviderConnection2 c) {
			this.Connection = c;
		}

		public void SetParameters(QueryParameterCollection _params) {
			this.Parameters = _params;
		}

		public void SetQuery(SQLQuery q) {
			this.Query = q;
		}
	}
	
	internal sealed class ExecSpQueryExecutor : QueryExecutorBase {
		private SqlTable procedure;
		private string procedureName;
		private SqlCollection<SqlExpression> arguments;

		public ExecSpQueryExecutor(ProviderConnection2 c):base(c) {}

		/// <summary>
		/// ParseArguments runs first so both branches see the procedure and its arguments. A fetchs
		/// value of 2 only describes columns and never calls the procedure. Any other value
		/// executes it, and the parameters given through SetParameters are replaced by ones built
		/// from the function arguments.
		/// </summary>
		public override IResultSet Execute(int fetchs) {
			this.ParseArguments();

			if(fetchs == 2) {
				return GetColumnMetadata();
			} else {
				// The generated CALL text replaces the SQL, while command type, query id and batch
				// id carry over from the original query.
				SQLQuery sp = new SQLQuery(this.BuildCallParser(), this.Query.GetCommandType(), this.Query.GetQueryId(), this.Query.GetBatchId());
				this.Parameters = this.BuildParameters();
				StoredProcedureStatement dsri = new StoredProcedureStatement();
				dsri.Initialize(Connection);
				dsri.SetParser(sp.GetQuery());
				dsri.SetCommandTimeout(1);
				dsri.RefreshTable();
				return dsri.ExecuteQuery2(this.Parameters);	
			}
		}

		/// <summary>
		/// Evaluates the expression to text and rejects text for which StringUtil2.ge is true. It
		/// tokenizes the rest so a qualified name yields catalog, schema and name, copied into a
		/// new SqlTable.
		/// </summary>
		public static SqlTable ResolveProcedure(SqlExpression name) {
			string qName = name.Evaluate().GetValueAsString(null);
			if (StringUtil2.ge(qName)) {
				throw ErrorFactory2.d("ExecSP", "The first parameter of TabelValueFunction ExecSP should be the procedure name.");
			}
			SqlTokenizer tokenizer = new SqlTokenizer(qName);
			SqlTable o = AliasHelper.Y(tokenizer);
			return new SqlTable(o.GetCatalog(), o.GetSchema(), o.GetName());
		}

		private IResultSet GetColumnMetadata() {
			SqlCollection<SqlColumn> columns = Query.GetQuery().GetSelect().GetColumns();

			ColumnInfoCollection ptis = BuildColumnInfos(columns);

			return new ResultSetBuilder(Connection, null).CreateRowSetFromTable(ptis, null, this.procedure);
		}

		/// <summary>
		/// A wildcard column adds every type-6 parameter, numbered 0, 1, 2 in list order. A named
		/// column takes the first type-6 parameter whose name matches under StringUtil2.ch; its
		/// ordinal is that parameter's position in the full list, and the alias is kept. Example:
		/// parameters [a (type 1), Total (type 6)] with SELECT Total AS T give one entry with
		/// ordinal 1, name Total and alias T. An unmatched name throws.
		/// </summary>
		private ColumnInfoCollection BuildColumnInfos(SqlCollection<SqlColumn> columns) {
			ProcedureParameterCollection spsii = Connection.GetProcedureParameterList(this.procedure.GetCatalog(), this.procedure.GetSchema(), this.procedure.GetName());

			ColumnInfoCollection ii = new ColumnInfoCollection();

			foreach(SqlColumn column in columns) {
				if(column is SqlWildcardColumn) {
					int coln = 0;
					foreach(SpParameterInfo spi in spsii.GetAllParameters()) {
						if(spi.GetParamType() == 6) {
							ii.Q(new MetaInfo(coln++, spi.GetCatalogName(), spi.GetSchemaName(), spi.GetProcedureName(), spi.GetProcedureName(), spi.GetParameterName(), spi.GetParameterName(), spi.GetDataType(), 0, spi.GetColumnSize(), spi.GetPrecision(), spi.GetScale(), false, false, false, true, true, false, false, null, null, null));
						}
					}
				} else {
					string cn = column.GetName();
					string alias = column.GetAlias();
					bool found = false;
					for(int i = 0; i < spsii.a(); ++i) {
						SpParameterInfo spi = spsii.Y(i);
						if(spi.GetParamType() == 6 && StringUtil2.ch(spi.GetParameterName(), cn)) {
							ii.Q(new MetaInfo(i, spi.GetCatalogName(), spi.GetSchemaName(), spi.GetProcedureName(), spi.GetProcedureName(), cn, alias, spi.GetDataType(), 0, spi.GetColumnSize(), spi.GetPrecision(), spi.GetScale(), false, false, false, true, true, false, false, null, null, null));
							found = true;
							break;
						}
					}
					if(!found) {
						throw ErrorFactory2.d("", "The column [{0}] does not exist.", cn);
					}
				}
			}

			return ii;
		}

		/// <summary>
		/// An empty argument list, or a first argument rejected by StringUtil2.ge, throws. All
		/// arguments are stored, including the name at index 0, which is why BuildCallParser and
		/// BuildParameters start from index 1.
		/// </summary>
		private void ParseArguments() {
			SqlCollection<SqlExpression> _params = this.Query.GetQuery().GetSelect().GetTable().GetTableValueFunction().GetValues();

			if(_params.Size() < 1) {
				throw ErrorFactory2.d("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.");
			}

			if(StringUtil2.ge(_params.Get(0).Evaluate().GetValueAsString(null))) {
				throw ErrorFactory2.d("ExecSP", "The first parameter of TableValueFunction ExecSP should be the procedure name.");
			}
			this.procedure = ResolveProcedure(_params.Get(0));
			this.procedureName = procedure.GetFullName();
			this.arguments = _params;
		}

		/// <summary>
		/// Emits one placeholder per argument after the name. Example: three function arguments
		/// give CALL followed by the full name and (?, ?). The name alone gives an empty pair of
		/// parentheses.
		/// </summary>
		private SqlParser BuildCallParser() {
			TextBuilder qs = new TextBuilder();
			qs.oS("CALL ");
			qs.oS(this.procedureName);
			qs.oS(" (");
			for(int i = 1; i < this.arguments.Size(); ++i) {
				if(i != 1) {
					qs.oS(", ");
				}
				qs.oS("?");
			}
			qs.oS(")");

			SqlTokenizer tokenizer = new SqlTokenizer(qs.ToString());
			return new SqlParser(qs.ToString(), (EvdeFen.Sql.SqlStatement)(new SqlCallSPStatement(tokenizer, Connection.GetDialect())), StatementType.CALL);
		}

		/// <summary>
		/// More argument values than the procedure declares throw; fewer are allowed. Example: a
		/// procedure with 2 parameters and 4 function arguments gives 3 values, and 3 &gt; 2
		/// throws. Each value is named by its argument position ("1", "2", ...), a NULL-typed value
		/// is passed as null, and each value gets the connection's SourceDatetimeStringFormat
		/// option.
		/// </summary>
		private QueryParameterCollection BuildParameters() {
			ProcedureParameterCollection spsii = this.GetProcedureParameters(this.procedure.GetCatalog(), this.procedure.GetSchema(), this.procedure.GetName());
			if(this.arguments.Size() - 1 > spsii.a()) {
				throw ErrorFactory2.d("TableValueFunction", "Invalid parameters. The table value function {'0'} should have no more than {1} parameters.", this.procedure.GetName(), spsii.a() + 1);
			}
			QueryParameterCollection qp = new QueryParameterCollection();
			for(int i = 1; i < this.arguments.Size(); ++i) {
				SqlValue val = this.arguments.Get(i).Evaluate();
				object o = val.GetValueType() == SqlValueType.NULL ? null : val.GetOriginalValue();
				QueryParameter p = new QueryParameter("" + i, o);
				p.SetDatetimeFormat(Connection.GetStringOption(DbOptions.SourceDatetimeStringFormat, null));
				qp.Add(p);
			}
			return qp;
		}

		/// <summary>
		/// Any failure reading the parameter list is rethrown as a ProviderException tagged ExecSP,
		/// with the original kept as the inner exception.
		/// </summary>
		private ProcedureParameterCollection GetProcedureParameters(string catalog, string schema, string name) {
			try {
				return this.Connection.GetProcedureParameterListNoDirection(catalog, schema, name);
			} catch (Exception e) {
				throw new ProviderException("ExecSP", ProviderException2.GetExceptionMessage(e), e);
			}
		}
	}
}
