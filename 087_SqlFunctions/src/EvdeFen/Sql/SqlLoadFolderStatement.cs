/*
 * Parses and holds a LOADFOLDER statement with an optional INTO table and an optional WITH list of
 * name = value cache options. Options are kept in order in cacheOptions. A Projection option is
 * also parsed into column and alias pairs in projectionColumn, and SetProjectionColumns keeps the
 * two in step by replacing the option with one rebuilt from the columns. OnModified must be APPEND
 * or UPSERT, and the OnSuccess and OnError family of options is rejected.
 */
using System;
namespace EvdeFen.Sql {
	public class SqlLoadFolderStatement : SqlStatement {
		private const String APPEND = "APPEND";
		private const String UPSERT = "UPSERT";
		private SqlCollection<SqlCacheOption> cacheOptions = new SqlCollection<SqlCacheOption>();
		private SqlCollection<SqlColumn> projectionColumn = new SqlCollection<SqlColumn>();
		private SqlCollection<SqlColumnDefinition> columnDefinitions =new SqlCollection<SqlColumnDefinition>();

		public SqlLoadFolderStatement(Dialect dialectProcessor) : base(dialectProcessor) {
		}

		public SqlLoadFolderStatement(SqlTokenizer tokenizer, Dialect dialectProcessor)
		: base(dialectProcessor) {
			//ignore "LOADFOLDER" token
			tokenizer.NextToken();
			// The compared token is consumed only when it matches.
			if (tokenizer.LookaheadToken2().Equals("INTO")) {
				tokenizer.NextToken();
				this.table = SqlFunctions.AliasHelper.ParseTableName(tokenizer, dialectProcessor);
				this.tableName = this.table.GetName();
			}
			if (tokenizer.LookaheadToken2().Equals("WITH")) {
				// Consumes WITH and the token right after it before reading the option list.
				tokenizer.NextToken();
				tokenizer.NextToken();
				ParseCacheOptions(this.cacheOptions, tokenizer);
			}
		}

		/// <summary>
		/// Reads name = value pairs separated by commas and stops at the first value not followed
		/// by a comma.
		/// </summary>
		private void ParseCacheOptions(SqlCollection<SqlCacheOption> cacheOptions, SqlTokenizer tokenizer) {
			String lastOpVal = null;
			while (true) {
				SqlToken opName = tokenizer.NextToken();
				tokenizer.EnsureNextToken("=");
				SqlExpression opVal = SqlFunctions.AliasHelper.ParseValue(tokenizer, this);
				if (opName.Value.Equals("OnModified")) {
					// The value is evaluated and cast to string. The check is case-sensitive, so
					// APPEND or UPSERT passes while append or any other text throws.
					lastOpVal = (string)opVal.Evaluate().GetOriginalValue();
					if (!(lastOpVal.Equals(APPEND) || lastOpVal.Equals(UPSERT))) {
						throw tokenizer.MalformedSql("Wrong value for OnModified: '" + lastOpVal + "'. Allowed values are UPSERT and APPEND");
					}
				}
				SqlCacheOption option = new SqlCacheOption(opName.Value, opVal);
				cacheOptions.Add(option);
				// The Projection option was just added with its raw text. SetProjectionColumns
				// removes it again and appends one rebuilt from the parsed columns, so it ends up
				// last in the list at that point.
				if (opName.Value.Equals("Projection")) {
					SetProjectionColumns(ParseProjection((string)opVal.Evaluate().GetOriginalValue()));
				}
				// These options abort the parse as soon as they are read.
				if (opName.Value.Equals("OnSuccess") || opName.Value.Equals("OnError") ||
						opName.Value.Equals("OnSuccessFolder") || opName.Value.Equals("OnErrorFolder")) {
					throw SqlFunctions.StringHelper.ConvertRuntimeException("",
							"Option " + opName.Value + " not supported yet.", new object[] { "" });
				}
				if (!tokenizer.LookaheadToken2().Equals(",")) {
					break;
				}
				//ignore ",";
				tokenizer.NextToken();
			}
		}

		public SqlCollection<SqlColumnDefinition> GetColumnDefinitions() {
			return columnDefinitions;
		}

		/// <summary>
		/// Appends one definition rather than replacing the list.
		/// </summary>
		public void SetColumnDefinitions(SqlColumnDefinition definition) {
			columnDefinitions.Add(definition);
		}

		/// <summary>
		/// Replaces the option list outright; projectionColumn is not updated to match.
		/// </summary>
		public void SetOptions(SqlCollection<SqlCacheOption> options) {
			cacheOptions = options;
		}

		public void SetProjectionColumns(SqlCollection<SqlColumn> columns) {
			//if exists a projection option, we remove it
			projectionColumn = columns;
			// Only the first Projection option is removed. The loop breaks right after Remove, so
			// the index shift caused by removal never matters.
			for (int i = 0; i < cacheOptions.Size(); i += 1) {
				SqlCacheOption opt = cacheOptions.Get(i);
				if (SqlFunctions.StringUtil2.SafeEquals(opt.GetOpName(), "Projection")) {
					cacheOptions.Remove(opt);
					break;
				}
			}
			//we add the projection option with the specified columns.
			if (columns != null && (columns.Size() > 0)) {
				SqlValueExpression val = new SqlValueExpression(SqlValueType.STRING, SqlBuilder.CreateBuilder().BuildColumns(
						columns));
				SqlCacheOption option = new SqlCacheOption("Projection", val);
				cacheOptions.Add(option);
			}
		}

		public SqlCollection<SqlColumn> GetProjectionColumn() {
			return projectionColumn;
		}

		/// <summary>
		/// Expects a comma-separated list of name AS alias triples. For example, a AS x, b AS y
		/// gives two columns, (a, x) and (b, y). The middle token of each triple is skipped without
		/// checking that it is AS.
		/// </summary>
		private SqlCollection<SqlColumn> ParseProjection(String value) {
			SqlTokenizer tokenizer = new SqlTokenizer(value);
			SqlCollection<SqlColumn> cols = new SqlCollection<SqlColumn>();
			while (true) {
				SqlToken nextTok = tokenizer.NextToken();
				//we ignore AS
				tokenizer.NextToken();
				SqlToken alias = tokenizer.NextToken();
				cols.Add(new SqlGeneralColumn(nextTok.Value, alias.Value));
				if (!tokenizer.LookaheadToken2().Equals(",")) {
					break;
				}
				//Here we ignore ","
				tokenizer.NextToken();
			}
			return cols;
		}

		public SqlCollection<SqlCacheOption> GetOptions() {
			return cacheOptions;
		}

		public String GetStatementName() {
			return "LOADFOLDER";
		}

		public override void Accept(ISqlQueryVisitor visitor) {
		}

		public override object Clone() {
			var stmt = new SqlLoadFolderStatement(null);
			stmt.Copy(this);
			return stmt;
		}

		/// <summary>
		/// Deep-clones all three collections so the clone's options, columns and definitions stay
		/// independent of the source.
		/// </summary>
		protected override void Copy(SqlStatement obj) {
			base.Copy(obj);
			var stmt = (SqlLoadFolderStatement)obj;
			this.columnDefinitions = (stmt.columnDefinitions == null ? null : (SqlCollection<SqlColumnDefinition>)stmt.columnDefinitions.Clone());
			this.projectionColumn =
					(stmt.projectionColumn == null ? null : (SqlCollection<SqlColumn>)stmt.projectionColumn.Clone());
			this.cacheOptions =
					(stmt.cacheOptions == null ? null : (SqlCollection<SqlCacheOption>)stmt.cacheOptions.Clone());
		}
	}
}
