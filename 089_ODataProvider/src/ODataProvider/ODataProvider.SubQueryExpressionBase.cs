/*
 * An expression node that runs a sub-query and caches the row value it yields. The constructor
 * finds an ExecutionScope along the data-access chain. GetValue runs the query through that scope
 * unless a cached value can be reused, checks the result with IsValidResult, reads it with
 * ReadValue and closes the result set. Subclasses supply the node factory, validation and reading,
 * and may change requerying, metadata and whether the result set stays open.
 */
using System;

namespace ODataProvider {
   abstract class SubQueryExpressionBase : AliasedTableExpression {
      private EvdeFen.Sql.SqlSubQueryExpression subQuery;

      private ExecutionScope scope;
      private IQueryContext context;
      private IRowValue cachedValue;

      private String name;
      private bool cacheable;
      private bool correlated;

      internal SubQueryExpressionBase (EvdeFen.Sql.SqlSubQueryExpression x,  String xf,  IRowNode pm,  bool corr,
                 bool cache,  ExecutionScope tu,  IQueryContext ast) : base (x, pm,  xf,  xf) {
   
         subQuery = x;
         EvdeFen.Sql.IDataAccess da = tu.Vk ();

         // Walks GetNext from the object that tu.Vk() returns until an ExecutionScope appears,
         // ignoring errors during the walk. When the chain ends in null, the given scope is used.
         try {
            while (da != null && !(da is ExecutionScope))
               da = da.GetNext();
         }
         catch (Exception) {}

         scope = da == null ? tu : (ExecutionScope) da;
         context = ast;
         name = xf;
         cacheable = cache;
         correlated = corr;
      }

      private EvdeFen.Sql.SqlStatement lastStatement = null;

      protected abstract QueryExpressionBase CreateNode (EvdeFen.Sql.SqlSubQueryExpression exp,  String name,  IRowNode parent,
                             bool corr,  ExecutionScope ord,  IQueryContext ast);

      protected abstract bool IsValidResult (EvdeFen.Sql.IResultSet rs);
      protected abstract IRowValue ReadValue (EvdeFen.Sql.IResultSet rs);

      private EvdeFen.Sql.ColumnInfo CreateDefaultInfo (int ord,  int type) {
         return new EvdeFen.Sql.MetaInfo (ord,  "",  "",  base.GetAliasOrName (),
                            base.GetAliasOrName (),  name,  name, type, 0,
                            2000,  0,  0,  false,  false,  false,  true,  true,
                            false,  false,  null,  null,  null);
      }
        
      protected EvdeFen.Sql.ColumnInfo WrapInfo (int ord,  EvdeFen.Sql.ColumnInfo info) {
         return EvdeFen.Sql.MetaInfo.CreateFrom (ord,  base.GetAliasOrName (),  base.GetAliasOrName (),  name,  name, info);
      }

      protected virtual EvdeFen.Sql.ColumnInfo MakeColumnInfo (int ordinal,  int type) {
         // The default ignores the requested type and builds default metadata with 16.
         return CreateDefaultInfo (ordinal,  16);
      }

      protected virtual ExecutionRequest ResolveQuery (EvdeFen.Sql.SqlQueryStatement stmt,  ConditionVisitor dp) {
         // Resolves the statement against the context's select list through the scope's U, passing
         // dp through.
         return scope.U (context.GetSelectList (),  new EvdeFen.Sql.SqlParser (stmt),  null,  dp);
      }

      /// <summary>
      /// Default false: a cached value is reused whatever the flag says.
      /// </summary>
      protected virtual bool ShouldRequery (bool corr) {
         return false;
      }

      /// <summary>
      /// The statement is kept for the debug log and for the error text. An invalid result throws
      /// with the statement rebuilt as SQL.
      /// </summary>
      protected virtual EvdeFen.Sql.IResultSet ExecuteSubQuery (bool rv,  int rmix) {
         ExecutionRequest ran = BuildRequest ();
         lastStatement = ran.GetQuery ().GetQuery ().GetStatement ();

         if (DebugLog.aax)
            DebugLog.d ("*** Executing correlated or scalar sub-query *** ->\n\t" + lastStatement);

         EvdeFen.Sql.IResultSet sub = scope.x (ran,  rmix,  false);

         if (!CheckResult (sub)) {
            String mqm = EvdeFen.Sql.SqlBuilder.CreateBuilder ().Build (lastStatement);
            throw new Exception ("Sub-query result is wrong or not supported: " + mqm);
         }

         return sub;
      }

      /// <summary>
      /// Hides the inherited GetAliasOrName and returns the query context. The metadata helpers
      /// still reach the inherited name through base.
      /// </summary>
      protected internal new IQueryContext GetAliasOrName () {
         return context;
      }

      public virtual bool KeepsResultOpen () {
         return false;
      }

      /// <summary>
      /// The cache is cleared before the run, so a failing query leaves it null. The result set is
      /// closed in finally unless KeepsResultOpen returns true.
      /// </summary>
      protected internal IRowValue GetValue (bool y) {
         if (cachedValue != null && !ShouldRequery (y))
            return cachedValue;

         cachedValue = null;
         EvdeFen.Sql.IResultSet rs = null;

         try {
            rs = ExecuteSubQuery (y,  context.GetDepth ());
            return cachedValue = ReadResult (rs);
         }
         finally {
            if (rs != null && !KeepsResultOpen ())
               rs.Close ();
         }
      }

      public override int GetSortIndex () {
         return cachedValue == null ? -99 : cachedValue.GetSortIndex ();
      }

      public override bool IsEmpty () {
         // A correlated sub-query always counts as empty, whatever the parent reports.
         return GetParent () != null && GetParent ().IsEmpty () || correlated;
      }

      public override void SetJoin (IJoinNode oo,  IJoinNode noo) {}
      public override ItemList2<IJoinNode> GetChildren () {
         return null;
      }
      public override bool IsLeaf () {
         return true;
      }
      /// <summary>
      /// Equal only to another sub-query node that holds the same condition object. Anything else,
      /// including an error, gives -1.
      /// </summary>
      public override int CompareTo (IRowValue o,  IQueryContext ast) {
         try {
            if (o is SubQueryExpressionBase) {
                  if (GetCondition () == ((SubQueryExpressionBase)o).GetCondition ())
                     return 0;
            }            
            return -1;
         }
         catch (Exception) {
            return -1;
         }
      }

      /// <summary>
      /// Binding does nothing, because values come only from running the query.
      /// </summary>
      public override void Bind (IQueryContext ast) {}

      public override IRowValue FindRow (IRowCollection row) {
         // A non-cacheable node drops its cache first, so every FindRow reruns the query. With the
         // default ShouldRequery, a cacheable node runs it once.
         if (!cacheable)
            cachedValue = null;

         return GetValue (false);
      }

      public override IRowValue GetRow (IRowCollection row) {
         return FindRow (row);
      }

      protected override QueryExpressionBase CloneNode () {
         // The clone comes from the subclass factory with the same query, name, parent,
         // correlation flag, scope and context. GetOption then copies the base state onto it.
         return CreateNode (subQuery,  name,  GetParent (),  correlated,  scope,  context);
      }

      /// <summary>
      /// An error in MakeColumnInfo or a null result falls back to the default metadata with 16.
      /// </summary>
      public override EvdeFen.Sql.ColumnInfo GetColumnInfo (int tableOrdinal,  int dataType) {
         EvdeFen.Sql.ColumnInfo ci = null;
         try {
            ci = MakeColumnInfo (tableOrdinal,  dataType);
         }
         catch (Exception) {}

         if (ci != null)
            return ci;

         return CreateDefaultInfo (tableOrdinal,  16);
      }

      private ExecutionRequest BuildRequest () {
         try {
            return ResolveQuery (subQuery.GetQuery (),  null);
         }
         catch (Exception) {
            throw;
         }
      }

      private bool CheckResult (EvdeFen.Sql.IResultSet rs) {
         try {
            return IsValidResult (rs);
         }
         catch (Exception) {
            throw;
         }
      }

      private IRowValue ReadResult (EvdeFen.Sql.IResultSet rs) {
         try {
            return ReadValue (rs);
         }
         catch (Exception) {
            throw;
         }
      }
   }
}
