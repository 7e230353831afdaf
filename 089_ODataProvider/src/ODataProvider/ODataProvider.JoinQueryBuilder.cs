/*
 * Builds a chain of row sources for the tables in group 0 of the join context. The first table
 * becomes the owner with no join, and each later table becomes a source attached to the previous
 * one. The owner then gets its limit, offset, fetch size and an order-by value, and is initialized
 * against the context with 0 and null. Child nodes produce null.
 */
using System;
using System.Collections.Generic;

using EvdeFen.Sql;

namespace ODataProvider {
   class JoinQueryBuilder : BuilderBase<IRowSource,  IQueryContext> {
      private JoinContext2 context;
      private ExecutionScope scope;

      private IRowSource result;

      public override IRowSource GetResult () {
         return result;
      }

      internal JoinQueryBuilder (IQueryContext ast,  ExecutionScope mkk,  JoinContext2 z) : base (ast) {
         scope = mkk;
         context = z;
      }

      private IRowSource BuildRowSource (StatementNode<IQueryContext> m) {
         try {
            result = BuildJoinTree (m);

            result.Initialize (context,  0,  null);

            return result;
         }
         catch (Exception) {
            throw;
         }
      }

      private void ApplyBounds (IRowSource D,  StatementNode<IQueryContext> C) {
         // If RowHelper.OOV holds for the context depth, the limit is forced to 1. Otherwise it is
         // read from the statement.
         int c = RowHelper.OOV (context.GetContext ().GetDepth ())
                 ? 1
                 : GetLimit2 (C);
         
         int o = GetOffset2 (C);
         int l = DefaultFetchSize;

         int z = context.GetContext ().GetOrderBy().K();

         D.SetBounds (c,  o,  l,  z);
      }

      private static int DefaultFetchSize = 10;

      protected virtual IRowSource BuildJoinTree (StatementNode<IQueryContext> t) {
         // Group 0 must hold at least one table, because l[0] throws on an empty list.
         IList<SqlTable> l = context.GetTableGroup (0);

         //first table...
         SqlTable w = l[0];
         SqlJoin nj = w.GetJoin ();

         IRowSource owner = CreateRowSource (t.GetStatement(),  t.GetValue(),  w,  JoinType.NONE);

         IRowSource d = owner;

         for (int n = 1;  l.Count > n; n++) {
            // A table's join type is read from the join of the table before it. For tables A, B,
            // C, B uses A's join and C uses B's.
            JoinType per = nj.GetJoinType ();

            SqlTable nt = l[n];
            IRowSource current = CreateRowSource (t.GetStatement(),  t.GetValue(),  nt,  per);

            d.AttachSource (current);
            d = current;
            nj = nt.GetJoin ();
         }

         ApplyBounds (owner,  t);
         return owner;
      }
      
      /// <summary>
      /// Overridable. The default casts to SqlSelectStatement, so any other statement type needs an
      /// override here and in GetOffset2.
      /// </summary>
      protected virtual int GetLimit2 (StatementNode<IQueryContext> m) {
         return ((SqlSelectStatement)m.GetStatement()).GetLimit ();
      }
    
      protected virtual int GetOffset2 (StatementNode<IQueryContext> m) {
         return ((SqlSelectStatement)m.GetStatement()).GetOffset ();
      }

      private IRowSource CreateRowSource (SqlStatement b,  IQueryContext ast,  SqlTable t,  JoinType joint) {
         return scope.G (b,  ast,  t,  joint);
      }
    
      protected override IRowSource BuildFromStatement (StatementNode<IQueryContext> t,  IQueryContext ast) {
         return BuildRowSource (t);
      }

      protected override IRowSource BuildFromChild (IChainNode<IQueryContext> t,  IQueryContext ast) {
         return null;
      }

      protected override void Initialize (IQueryContext ast) {}
   }
}
