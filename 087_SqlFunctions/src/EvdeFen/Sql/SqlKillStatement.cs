/*
 * Parses and holds a KILL statement. It accepts both the KILL QUERY id and KILL id forms and keeps
 * only the value of the id token.
 */
using System;
namespace EvdeFen.Sql {
	public class SqlKillStatement : SqlStatement {
		private String _queryId;

		public SqlKillStatement(Dialect dialectProcessor) : base(dialectProcessor) {
		}

		public string GetQueryId() {
			return _queryId;
		}

		public override void Accept(ISqlQueryVisitor visitor) {
		}

		public SqlKillStatement(SqlTokenizer tokenizer, Dialect dialectProcessor)
		: base(dialectProcessor) {
			// skip the first one since it's already known.
			// ("KILL")
			tokenizer.NextToken();
			SqlToken secondTok = tokenizer.NextToken();
			if (secondTok.Equals("QUERY")) {
				//statement is "KILL QUERY 'id'"
				_queryId = tokenizer.NextToken().Value;
			} else {
				//statement is "KILL 'id'"
				_queryId = secondTok.Value;
			}
		}

		public override object Clone() {
			var stmt = new SqlKillStatement(null);
			stmt.Copy(this);
			return stmt;
		}

		protected override void Copy(SqlStatement obj) {
			base.Copy(obj);
			var stmt = (SqlKillStatement)obj;
			// The id is a string, so copying the reference is enough.
			this._queryId = stmt._queryId;
		}
	}
}
