/*
 * A chain node tied to one SQL statement and a context value, with a list of child nodes. Traverse
 * passes each child to the converter through rk before converting this node, so children are
 * handled first. ExecuteVisit records this statement's tables in the join context under its depth.
 * It then walks statement children depth-first, calling ApplyAtDepth after each subtree, and
 * finally enables native mode.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
   abstract class StatementNode<Nuot> : NodeBase<Nuot> {
      private ItemList2<IChainNode<Nuot>> children = new ItemList2<IChainNode<Nuot>> ();

      private SqlStatement statement;
      private Nuot value;

      protected StatementNode (Nuot x,  SqlStatement tstmt,  IChainNode<Nuot> pt) : base (pt) {
         statement = tstmt;
         value = x;
      }

      private SqlTable GetOwnTable () {
         return GetTableOf (GetStatement ());
      }

      internal Nuot GetValue () {
         return value;
      }   
      
      public ItemList2<IChainNode<Nuot>> GetChildren () {
         return children;
      }

      public SqlStatement GetStatement () {
         return statement;
      }

      /// <summary>
      /// Counts Vw steps until null. A node whose Vw() is null has depth 0, and one step gives 1.
      /// </summary>
      protected int CountDepth () {
         int c = 0;

         IChainNode<Nuot> h = Vw ();

         while (h != null) {
            h = h.Vw ();
            c++;
         }     
         return c;
      }

      /// <summary>
      /// Errors while clearing are swallowed so the caller carries on.
      /// </summary>
      protected void TryFlush () {
         try {
            ClearChildren (children);
         }
         catch (Exception) {}
      }

      protected virtual void ClearChildren (ItemList2<IChainNode<Nuot>> parents) {
         parents.Clear ();
      }

      protected override void Traverse<T> (IConverter<T,  Nuot> k) {
         using (ItemEnumerator<IChainNode<Nuot>> p = GetChildren().A()) {
            while (p.MoveNext ()) {
               IChainNode<Nuot> h = p.Current;
               h.rk (k);
            }
         }
         k.Convert222 (this,  GetValue());
      }

      public void ExecuteVisit (JoinContext2 mod) {
         Prepare (mod);
         ApplyRecursive (0,  mod);
         mod.SetNativeEnabled (true);
      }

      public void Prepare (JoinContext2 to) {
         ItemList2<SqlTable> ctx = CollectTables (to,  GetStatement());
         to.SetTableGroup (CountDepth (),  ctx);
      }

      /// <summary>
      /// Post-order walk: children at depth l+1 are applied before this node at depth l, and
      /// non-statement children are skipped.
      /// </summary>
      private void ApplyRecursive (int l,  JoinContext2 obj) {
         using (ItemEnumerator<IChainNode<Nuot>> p = GetChildren().A()) {
            while (p.MoveNext ()) {
               IChainNode<Nuot> h = p.Current;
               if (h is StatementNode<Nuot>) {
                  StatementNode<Nuot> n = (StatementNode<Nuot>)h;
                  n.ApplyRecursive (l + 1,  obj);
               }
            }
         }
         ApplyAtDepth (l,  obj);
      }

      /// <summary>
      /// By default the group holds only this statement's own table, or nothing when it has none.
      /// </summary>
      protected virtual ItemList2<SqlTable> CollectTables (JoinContext2 no,  SqlStatement s) {
         ItemList2<SqlTable> ctx = new ItemList2<SqlTable> ();

         SqlTable pd = GetOwnTable ();
         if (pd != null)
            ctx.Add (pd);

         return ctx;
      }

      protected abstract void ApplyAtDepth (int l,  JoinContext2 no);

      protected virtual SqlTable GetTableOf (SqlStatement s) {
         return s.GetTable ();
      }
   }
}
