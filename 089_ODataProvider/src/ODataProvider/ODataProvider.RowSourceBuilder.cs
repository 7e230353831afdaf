/*
 * Builds a JoinContext2 for a query context by visiting statement nodes. Initialize runs from the
 * base constructor, creates a SqlQueryRewriter over the context and turns native mode off. A child
 * statement node only records its tables. The statement node sent to BuildFromStatement runs
 * ExecuteVisit, which ends with native mode switched on.
 */
namespace ODataProvider {
   class RowSourceBuilder : BuilderBase<JoinContext2,  IQueryContext> {
      private JoinContext2 context;

      internal RowSourceBuilder (IQueryContext ast) : base (ast) {}

      protected override void Initialize (IQueryContext ast) {
         context = new SqlQueryRewriter (ast);
         ApplyNative (false);
      }

      public override JoinContext2 GetResult () {
         return context;
      }
      
      private void ApplyNative (bool f) {
         GetResult ().SetNativeEnabled (f);
      }

      protected override JoinContext2 BuildFromChild (IChainNode<IQueryContext> pt,  IQueryContext ast) {
         // The check and the cast both use the IQueryContext node type,
         // so every statement node is prepared against the current context.
         if (pt is StatementNode<IQueryContext>) {
            StatementNode<IQueryContext> tp = (StatementNode<IQueryContext>) pt;
            tp.Prepare (GetResult ());
         }

         return GetResult ();
      }
    
      protected override JoinContext2 BuildFromStatement (StatementNode<IQueryContext> pt,  IQueryContext ast) {
         pt.ExecuteVisit (GetResult ());
         return GetResult ();
      }
   }
}
