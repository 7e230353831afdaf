/*
 * Extends the SQL library's statement types with state the provider needs. ColumnSelectStatement
 * adds a column list, a keep-duplicates flag and a Where/Having modifier to a select.
 * UnionStatement records an operator name and an all flag. The composite statements hold child
 * queries that a visitor walks in insertion order, and their Clone methods clone every child
 * before copying base state.
 */
using System;

using EvdeFen.Sql;

namespace ODataProvider {
   sealed partial class ColumnSelectStatement : SqlSelectStatement {
      /// <summary>
      /// Copying another ColumnSelectStatement keeps its flag and modifier. A plain select defaults
      /// to keeping duplicates with the Where modifier.
      /// </summary>
      public ColumnSelectStatement (SqlSelectStatement c) : this (c,
                                              c is ColumnSelectStatement ? ((ColumnSelectStatement)c).keepDuplicates : true,  
                                              (c is ColumnSelectStatement ? ((ColumnSelectStatement)c).modifier : SelectModifier.Where)) {}

      
      private SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn> ();
      private bool keepDuplicates;

      private SelectModifier modifier;
      public ColumnSelectStatement (SqlSelectStatement c,  bool pd,  SelectModifier m) : base (c.GetDialectProcessor()) {
         keepDuplicates = pd;
         // The flags are set before Copy runs, and Copy then replaces the column list.
         modifier = m; Copy (c);
      }

      public SqlCollection<SqlColumn> GetColumns () {
         return columns;
      }

      public override object Clone () {
         return new ColumnSelectStatement (this);
      }

      protected override void Copy (EvdeFen.Sql.SqlStatement c) {
         base.Copy (c);

         // The column list comes from the source list's Clone rather than being the same list
         // object. A plain select starts with an empty list.
         if (c is ColumnSelectStatement)
            columns = (SqlCollection<SqlColumn>)((ColumnSelectStatement)c).columns.Clone ();
         else
            columns = new SqlCollection<SqlColumn> ();
      }

      public bool KeepsDuplicates () {
         return keepDuplicates;
      }

      public bool IsDefaultModifier () {
         return modifier == SelectModifier.Where;
      }

      public bool IsSpecialModifier () {
         return modifier == SelectModifier.Having;
      }
   }
}

namespace ODataProvider {
   sealed class UnionStatement : SqlSelectUnionStatement {
      private String operatorName;
      private bool all;
      /// <summary>
      /// The base constructor gets the left side of m, and Copy then takes the rest of its state
      /// before the operator name and flag are stored.
      /// </summary>
      public UnionStatement (SqlSelectUnionStatement m,  String name,  bool all) : base (m.GetLeft (), m.GetDialectProcessor()) {
         Copy (m); operatorName = name; this.all = all;
      }

      public String GetOperator () {
         return operatorName;
      }

      public bool IsAll () {
         return all;
      }
   }
}


namespace ODataProvider {
   abstract class CompositeQueryStatement : SqlQueryStatement {
      private ItemList2<SqlQueryStatement> queries = new ItemList2<SqlQueryStatement> ();
      /// <summary>
      /// Composites pass null to the base constructor and do not keep ORDER BY: SetOrderBy discards
      /// its argument and GetOrderBy returns null.
      /// </summary>
      protected CompositeQueryStatement () : base (null) {}

      public void AddQuery (SqlQueryStatement s) {
         queries.Add (s);
      }

      public ItemList2<SqlQueryStatement> GetQueries () {
         return queries;
      }

      public override void SetOrderBy (SqlCollection<SqlOrderSpec> v) {}

      public override SqlCollection<SqlOrderSpec> GetOrderBy () {
         return null;
      }

      /// <summary>
      /// The visitor is handed each child query in the order the children were added, never the
      /// composite itself.
      /// </summary>
      public override void Accept (ISqlQueryVisitor iqv) {
         using (ItemEnumerator<SqlQueryStatement> qv = queries.A()) {
            while (qv.MoveNext ()) {
               qv.Current.Accept (iqv);
            }
         }
      }
   }
    
}

namespace ODataProvider {
   class SimpleCompositeQuery : CompositeQueryStatement {
      public override object Clone () {
         SimpleCompositeQuery t = new SimpleCompositeQuery ();
         using (ItemEnumerator<SqlQueryStatement> all = GetQueries().A()) {
            while (all.MoveNext ()) {
               SqlQueryStatement stmt = all.Current;
               t.AddQuery ((SqlQueryStatement)stmt.Clone ());
            }
         }
         // Children are cloned one by one before Copy transfers the base statement state onto the
         // new composite.
         t.Copy (this);
         return t;
      }
   }

   class CountedCompositeQuery : CompositeQueryStatement {
      public CountedCompositeQuery (int l) {
         count = l;
      }
      
      public override object Clone () {
         CountedCompositeQuery t = new CountedCompositeQuery (count);
         using (ItemEnumerator<SqlQueryStatement> all = base.GetQueries().A()) {
            while (all.MoveNext ()) {
               SqlQueryStatement stmt = all.Current;
               t.AddQuery ((SqlQueryStatement)stmt.Clone ());
            }
         }
         t.Copy (this);
         return t;
      }

      /// <summary>
      /// Hides the inherited GetQueries: through this type it returns the count given to the
      /// constructor. Clone still reaches the child list through base.
      /// </summary>
      public new int GetQueries () {
         return count;
      }

      /// <summary>
      /// The -1 default is always replaced by the constructor argument.
      /// </summary>
      private int count = -1;
   }
}
