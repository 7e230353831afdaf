/*
 * Finds aggregate functions among formula columns and runs a replacement query that a subclass
 * builds. Execute calls BuildStatement on the stored request and wraps the statement in a
 * SqlParser. It passes that parser with the original request to the scope's U, then gives the
 * returned request to CreateResult with true. A null statement gives a null result.
 */
namespace ODataProvider {
   abstract class AggregateResolverBase {
      private EvdeFen.Sql.IFunctionResolver resolver;
      protected AggregateResolverBase (ExecutionRequest q,  EvdeFen.Sql.IFunctionResolver i) {
         resolver = i;
         request = q;
      }

      private ExecutionRequest request;
      protected EvdeFen.Sql.IFunction FindAggregate (EvdeFen.Sql.SqlExpression s) {
        if (!(s is EvdeFen.Sql.SqlFormulaColumn))
           return null;

        EvdeFen.Sql.IFunction scf = resolver.ResolveFunction ((EvdeFen.Sql.SqlFormulaColumn)s);
        if (scf == null || !scf.IsAggregateFunction ())
           return null;

        return scf;
      }

      protected bool IsServerAggregate (EvdeFen.Sql.IFunction cf) {
         // A server-side function counts only if it is not a ColumnConstants instance, and a null
         // function is never a server aggregate.
         return cf != null && cf.IsServerSideFunction () && !
                                   (cf is ColumnConstants);
      }

      protected abstract EvdeFen.Sql.SqlQueryStatement BuildStatement (ExecutionRequest q);
      public QueryResult Execute (ExecutionScope mkk) {
         EvdeFen.Sql.SqlQueryStatement nq = BuildStatement (request);
         if (nq == null)
            return null;

         ExecutionRequest nks = mkk.U (request,  new EvdeFen.Sql.SqlParser (nq),  null,  null);
         return CreateResult (mkk,  nks,  true);
      }
      protected abstract QueryResult CreateResult (ExecutionScope mkk,  ExecutionRequest nks,  bool dfg);
   }
}
