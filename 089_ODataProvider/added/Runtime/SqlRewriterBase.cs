using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// One rewriter of the driver's statement chain (it has 17 subclasses): it rewrites a
    /// parsed statement in place against the metadata, the next link is the rewriter it was built
    /// with, and every link adds the errors it meets to the list shared by the chain (jiw). The
    /// sub-queries of a statement are rewritten through NormalizeStatement (SubQueryTraverser).
    /// </summary>
    internal abstract class SqlRewriterBase {
        protected readonly SqlRewriterBase next;
        protected readonly IList<Exception> jiw;

        protected SqlRewriterBase(SqlRewriterBase next, IList<Exception> errors) {
            this.next = next;
            this.jiw = errors;
        }

        public abstract void Rewrite(SqlStatement statement, IDataMetadata metadata);

        public virtual void NormalizeStatement(SqlStatement statement, IDataMetadata metadata) {
            Rewrite(statement, metadata);
        }
    }
}
