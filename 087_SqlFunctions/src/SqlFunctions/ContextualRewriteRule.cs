/*
 * Base for rewrite rules that may also need the clause context; every method returns null or false
 * until a subclass overrides it.
 */
using SqlFunctions;
using EvdeFen.Sql;
namespace SqlFunctions {
	internal abstract class ContextualRewriteRule: RewriteRule {
		public virtual SqlExpression Rewrite(SqlColumn column) {
			return null;
		}

		public virtual bool CanRewrite(SqlColumn column) {
			return false;
		}

		public virtual SqlExpression RewriteWithContext(SqlColumn column, ClauseContext argument) {
			return null;
		}
		
		public virtual bool CanRewriteWithContext(SqlColumn column, ClauseContext argument) {
			return false;
		}
	}
}
