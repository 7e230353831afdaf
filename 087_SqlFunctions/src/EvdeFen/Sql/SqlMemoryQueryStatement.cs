/*
 * Holds a statement that names a table and carries a query text, built either directly from both
 * strings or by parsing tokens. The parsing constructor skips the first token, takes an identifier
 * as the table name and the next token's value as the query text. It then hands the remaining
 * tokens to the subquery parser.
 */
using System;
namespace EvdeFen.Sql {
	public class SqlMemoryQueryStatement : SqlStatement {
		private String Query;
		public SqlMemoryQueryStatement(String table, String queryText, Dialect dialectProcessor) : base(dialectProcessor) {
			this.tableName = table;
			this.table = new SqlTable(this.tableName);
			Query = queryText;
		}

		public SqlMemoryQueryStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor) {
			// "CREATE"
			tokenizer.NextToken();
			tableName = tokenizer.NextIdentifier().Value;
			table = new SqlTable(tableName);
			Query = tokenizer.NextToken().Value;
			SqlFunctions.AliasHelper.ParseStatementSubqueries(this, tokenizer);
		}

		private SqlMemoryQueryStatement(Dialect dialectProcessor) : base(dialectProcessor) {
		}

		public string GetQuery() {
			return Query;
		}

		/// <summary>
		/// Uses the private dialect-only constructor; Copy then runs the base copy and takes over
		/// the query text.
		/// </summary>
		public override object Clone() {
			var sqlCreateMemoryList = new SqlMemoryQueryStatement(null);
			sqlCreateMemoryList.Copy(this);
			return sqlCreateMemoryList;
		}

		protected override void Copy(SqlStatement obj) {
			base.Copy(obj);
			var sqlCreateMemoryList = (SqlMemoryQueryStatement)obj;
			this.Query = sqlCreateMemoryList.Query;
		}

		public override void Accept(ISqlQueryVisitor visitor) {
		}
	}
}
