/*
 * Finishes an aggregate run by passing the stored table to the new request's Vb, then wrapping the
 * scope, request and flag in a QueryResult.
 */
namespace ODataProvider {
   abstract class TableAggregateResolver : AggregateResolverBase {
      private EvdeFen.Sql.SqlTable table;
      protected TableAggregateResolver (ExecutionRequest k,  EvdeFen.Sql.IFunctionResolver i) : base (k, i) {
      }

      protected override QueryResult CreateResult (ExecutionScope mkk,  ExecutionRequest nks,  bool dfg) {
         nks.Vb (table);
         return new QueryResult (mkk,  nks,  dfg);
      }
   }
}
