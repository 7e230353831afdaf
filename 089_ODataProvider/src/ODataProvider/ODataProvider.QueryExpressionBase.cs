/*
 * Holds the column-level expression nodes used while matching and evaluating a query, plus two
 * helpers. QueryExpressionBase keeps a node's expressions, names, table and metadata, and binds
 * literal and parameter values to constant row values. It reads its current value from row
 * collections by ordinal and passes most state questions to its parent. FormulaColumn renders a
 * formula through SqlBuilder, SlicingSpec normalizes a slicing mode and its limit, and
 * NodeCollection gathers per-level copies made through GetOption.
 */
using System;
using System.Data;
using System.Data.Common;

using EvdeFen.Sql;

namespace ODataProvider {
   class FormulaColumn : ColumnReference, IRowSource2 {
      public FormulaColumn(SqlFormulaColumn c,  IRowNode p,  SqlTable t) : base (c, p, t) {}

      protected FormulaColumn(FormulaColumn o) : base (o) {}

      protected override QueryExpressionBase CloneNode() {
         return new FormulaColumn(this);
      }

      /// <summary>
      /// The whole formula column, stored as the node's condition, is rendered by
      /// SqlBuilder.BuildColumns as a one-item list and appended to the builder.
      /// </summary>
      public override SqlStringBuilder Resolve(SqlStringBuilder qeq) {
         SqlBuilder b = SqlBuilder.CreateBuilder();
         SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
         columns.Add((SqlFormulaColumn)GetCondition());
         return qeq.OGI (b.BuildColumns (columns));
      }

      /// <summary>
      /// Formula columns always report as derived; plain column references report false.
      /// </summary>
      public override bool IsDerived () {
         return true;
      }

      public override ColumnInfo GetColumnInfo (int tableOrdinal,  int dataType) {
         // The base lookup throws when no metadata has been bound. The copy has an empty table
         // name and alias and keeps the column name and alias.
         ColumnInfo info = base.GetColumnInfo(tableOrdinal,  dataType);
         return MetaInfo.CreateFrom (tableOrdinal,  "",  "",  info.GetColumnName (),
                                    info.GetColumnAlias (),  info);
      }
   }
}

namespace ODataProvider {
   partial class SlicingSpec {
      private SlicingMode mode;

      /// <summary>
      /// Without a value the limit is -1. Falsify and ODataV4 then raise it to 1.
      /// </summary>
      public SlicingSpec (SlicingMode m) : this (m, -1) {}

      private int limit = -1;
      public SlicingSpec (SlicingMode m,  int v) {
         // Falsify and ODataV4 need a positive limit: 0 or -5 become 1, and 7 stays 7.
         // FunctionSlicing keeps any value, but exactly 1 turns it into Falsify. Other modes keep
         // -1 whatever value is passed.
         if (m == SlicingMode.Falsify || m == SlicingMode.ODataV4) {
            limit = v;
            if (limit <= 0)
               limit = 1;
         }
         else if (m == SlicingMode.FunctionSlicing) {
            limit = v;
            if (limit == 1)
               m = SlicingMode.Falsify;
         }
         mode = m;
      }

      public bool HasMode () {
         return mode != SlicingMode.None;
      }

      /// <summary>
      /// Simple covers Falsify and FunctionSlicing. Only FunctionSlicing is paged, and only ODataV4
      /// is random.
      /// </summary>
      public bool IsSimple () {
         return mode == SlicingMode.Falsify || mode == SlicingMode.FunctionSlicing;
      }

      public bool IsPaged () {
         return mode == SlicingMode.FunctionSlicing;
      }

      public bool IsRandom () {
         return mode == SlicingMode.ODataV4;
      }

      public int GetLimit () {
         return limit;
      }

      public override string ToString () {
         return "<SlicingMode:" + mode.ToString () + "(" + limit + ")" + ">";
      }

      /// <summary>
      /// Compares the normalized mode and limit. A spec created as (FunctionSlicing, 1) becomes
      /// (Falsify, 1), so it equals one created as (Falsify, 1).
      /// </summary>
      public override bool Equals (object o) {
         return o is SlicingSpec && ((SlicingSpec)o).mode == mode && ((SlicingSpec)o).limit == limit;
      }
   }
}


namespace ODataProvider {
   /// <summary>
   /// Subclasses supply CloneNode, rendering, parent handling and Detach; every other member works
   /// from the fields below.
   /// </summary>
   abstract class QueryExpressionBase : IRowSource2 {
      private IRowNode parent;
      private IRowValue current;
      private SqlExpression valueExpression;
      private String columnName;
      private String displayName;
      private String tableAlias;
      private SqlTable table;
      private ColumnInfo columnInfo;
      /// <summary>
      /// Set by the first Bind, so later Bind calls return at once.
      /// </summary>
      private bool bound;
      /// <summary>
      /// Turned on by pseudo-column metadata in Bind or through SetEnabled. FindRow returns the
      /// null value for an external node without an ordinal.
      /// </summary>
      private bool external;
      private SqlExpression expression;
      private NodeCollection group;
      /// <summary>
      /// count is the result ordinal set by SetColumn or SetCount, index is the row position GetRow
      /// uses, and slot is the level given to GetOption. -1 means unset.
      /// </summary>
      private int count = -1;
      private int index = -1;
      private int level = -1;
      private int slot = -1;

      public abstract void SetParent (IRowSource2 p);

      public abstract SqlStringBuilder Resolve (SqlStringBuilder sb);

      public abstract void Detach ();

      public IRowSource2 GetParentRow () {
         // Copies this node at its own slot and group.
         return GetOption (slot,  group);
      }

      public IRowSource2 GetOption (int mlevel,  NodeCollection group) {
         // The subclass clone gets this node's current value, index, level, count and condition,
         // then the requested level and group. Any other state comes from the subclass's
         // CloneNode.
         QueryExpressionBase node = CloneNode ();
         node.current = current;
         node.index = index; node.level = level; node.count = count;
         node.expression = expression;
         node.slot = mlevel;
         node.group = group;
         return node;
      }

      protected abstract QueryExpressionBase CloneNode ();

      protected QueryExpressionBase (SqlExpression ce,  SqlExpression vc,  String tcname,  SqlTable stt,
                    String nname,  String tname,  IRowNode p) {
         valueExpression = vc;
         expression = ce;
         columnName = tcname;
         table = stt;
         displayName = nname;
         // Without an explicit alias the table's alias is used, and with no table the alias stays
         // null.
         tableAlias = (tname != null) ? tname : (stt != null) ? stt.GetAlias () : null;
         parent = p;
      }

      private ColumnInfo CreateMetaInfo (String name,  int type,  int len) {
         // Metadata for bound literal values: only the name, display name, type and length change
         // from call to call.
         return new MetaInfo (-1,  "",  "",  "",  "",  name,
                            GetName2 (),  type,  0,  len,  0,  0,  false,  false,
                            false,  true,  true,  false,  false,  null,  null,  null);
      }

      public void WriteValue (Object o) {}

      public virtual bool TryWriteValue (Object o) {
         // The match is by reference, so only the very object held as the condition is accepted.
         return o != null && expression == o;
      }

      /// <summary>
      /// Returns true at the first item TryWriteValue accepts. A null or empty list gives false.
      /// </summary>
      public bool TryWriteValues (ItemList2<Object> os) {
         if (os == null)
            return false;

         using (ItemEnumerator<Object> qv = os.A()) {
            while (qv.MoveNext ()) {
               Object o = qv.Current;
               if (TryWriteValue (o))
                  return true;
            }
         }

         return false;
      }

      public bool IsNullable () {
         // Chooses the parameter branch in Bind and Matches, and both branches cast the value
         // expression to SqlValueExpression.
         return ExpressionChecker.C (valueExpression);
      }

      public SqlExpression GetCondition() {
         return expression;
      }

      public void AddChild (IRowNode p) {
         parent = p;
      }

      protected void SetName (String c) {
         this.columnName = c;
      }

      public void SetTable (SqlTable stt) {
         // The alias is replaced only by a non-empty table alias. A null table, or one without an
         // alias, keeps the current alias.
         table = stt;
         if (stt != null && stt.GetAlias () != null && stt.GetAlias ().Length > 0)
            tableAlias = stt.GetAlias ();
      }

      public String GetTableName () {
         return columnName;
      }

      public SqlTable GetTable () {
         return table;
      }

      public String GetName2 () {
         return displayName;
      }

      public String GetAlias2 () {
         return tableAlias;
      }

      /// <summary>
      /// The state questions below go to the parent and answer false when there is no parent.
      /// </summary>
      public virtual bool IsRoot () {
         return GetParent () != null ? GetParent ().IsRoot () : false;
      }

      public virtual bool IsEmpty () {
         return GetParent () != null ? GetParent ().IsEmpty () : false;
      }

      public bool IsVisible () {
         return GetParent () != null ? GetParent ().IsVisible () : false;
      }

      /// <summary>
      /// A node is a leaf exactly when it carries a value expression.
      /// </summary>
      public virtual bool IsLeaf () {
         return valueExpression != null;
      }

      public bool IsSelected () {
         return GetParent () != null ? GetParent ().IsSelected () : false;
      }

      public bool IsExpanded () {
         return GetParent () != null ? GetParent ().IsExpanded () : false;
      }

      public bool HasChildren () {
         return GetParent () != null ? GetParent ().HasChildren () : false;
      }

      public bool HasParent () {
         return GetParent () != null ? GetParent ().HasParent () : false;
      }

      public void SetState (RowSet nt) {}

      public bool IsEnabled () {
         return GetParent () != null ? GetParent ().IsEnabled () : false;
      }

      public virtual IRowNode GetParent () {
         return parent;
      }

      public Object GetValue () {
         // Needs current to be set first, by Bind for leaves or FindRow for other nodes; while it
         // is null this call throws.
         return current.GetValue ();
      }

      public void SetValue (Object o) {}

      public void SetRawValue (Object o) {
         // Ignored while no current value has been set.
         if (current != null)
            current.SetRawValue (o);
      }

      /// <summary>
      /// Only leaves receive a value. A parameter leaf looks its parameter up by name in the
      /// context, and that parameter must exist. Other leaves evaluate their expression. In both
      /// cases the metadata length is the length of the value's text, so a value whose text is 42
      /// gives length 2.
      /// </summary>
      public virtual void Bind (IQueryContext ast) {
         if (bound)
            return;

         if (IsLeaf ()) {
            bool utc = ast.HasAggregates ();

            if (IsNullable ()) {
               // For parameter values, the context's aggregate flag is passed to the constant.
               String vs = ((SqlValueExpression)valueExpression).GetParameterName ();
               QueryParameter param = ast.FindParameter (vs);

               ConstantValue value = new ConstantValue (param.GetOriginalValue (),
                                           param.GetValueAsString (),
                                           param.GetDataType (),utc);
               current = value;
               String vname = value.ToString ();

               columnInfo = CreateMetaInfo (param.GetName (),  param.GetDataType (),  vname.Length);
            }
            else { //normal value..
               SqlValue sv = valueExpression.Evaluate ();

               String name = sv.GetValueAsString ("<null>");
               current = CreateValueNode (sv,  name,  ast);
               String field = GetName2 ();

               // Without a display name, the value text becomes the column name.
               if (field == null || field.Length == 0)
                  field = name;

               columnInfo = CreateMetaInfo (field,  sv.GetDataType (),  name.Length);
            }
         }

         // This can switch the external flag on but never off. Non-leaf nodes test metadata set
         // earlier by SetColumn.
         external |= columnInfo != null && NameComparer.K (columnInfo.GetExtraInfo ("IsPseudoColumn"),  "true");
         bound = true;
      }

      /// <summary>
      /// Picks a constant by value type. Booleans become bool or null, numbers given as text are
      /// read as decimal, strings stay strings, NULL uses the shared null value, and other types
      /// keep their original object. Only date values carry the context's aggregate flag; all
      /// others pass false.
      /// </summary>
      public static IRowValue CreateValueNode (SqlValue sv,  String value,  IQueryContext ast) {
         SqlValueType svt = sv.GetValueType ();
         int type = sv.GetDataType ();

         if (svt == SqlValueType.BOOLEAN) {
            return new ConstantValue (sv.GetOriginalValue () == null
                                ? null
                                : (Object)sv.GetValueAsBool (false),
                               value,  type,  false);
         }
         else if (svt == SqlValueType.DATETIME) {
            Object o = sv.GetOriginalValue ();

            // Date parts and intervals are stored as they are. Other dates are converted through
            // the context's sub-query C method when the type is 17, and through GetValueAsDate
            // otherwise.
            if (o is DateTimeParts || o is IntervalValue) {
               return new ConstantValue (o,  value,  type,  ast.HasAggregates ());
            }

            DateTimeParts val = (o == null) ? null :
                                (type == 17) 
                                    ? (DateTimeParts) ast.GetSubQuery (true).C (sv.GetValueAsString (null),  type,  0)
                                    : sv.GetValueAsDate (null);

            return new ConstantValue (val,  value,  type,  ast.HasAggregates ());
         }

         if (svt == SqlValueType.NUMBER) {
            Object ov = sv.GetOriginalValue ();
            // A number held as a string is read with GetValueAsNumber and a fallback of 0.0M. Any
            // other original object is kept unchanged.
            Object jav = ov is string ? (Object)sv.GetValueAsNumber (0.0M) : ov;

            return new ConstantValue (jav,  value,  type,  false);
         }

         if (svt == SqlValueType.NULL) {
            return ConstantValue.NullValue;
         }

         if (svt == SqlValueType.STRING) {
            return new ConstantValue (sv.GetValueAsString (null),  value,  type,  false);
         }

         return new ConstantValue (sv.GetOriginalValue (),  value,  type,  false);
      }

      public virtual IRowValue FindRow (IRowCollection row) {
         // Both external and non-leaf nodes give the shared null value while they have no ordinal.
         // A non-leaf node then reads the row value at its ordinal, so count 2 reads
         // row.GetRowAt(2). A leaf keeps the value fixed by Bind.
         if (IsExternal () && 0 > count)
            return ConstantValue.NullValue;

         if (!IsLeaf ()) {
            if (0 > count)
               return ConstantValue.NullValue;

            current = row.GetRowAt (count);
         }
         return current;
      }

      public virtual IRowValue GetRow (IRowCollection row) {
         // The index must lie between 0 and Count-1. Otherwise, and for a null collection, the
         // result is null.
         if (0 <= index && row != null && index < row.Count)
            return row.GetRowAt (index);

         return null;
      }

      /// <summary>
      /// A present value against null gives int.MaxValue, a missing value against a present one
      /// gives -int.MaxValue, and two missing values compare as 0.
      /// </summary>
      public virtual int CompareTo (IRowValue o,  IQueryContext ast) {
         if (current != null) {
            if (o != null)
               return current.CompareTo (o,  ast);

            return int.MaxValue;
         }

         return (o != null) ? -int.MaxValue : 0;
      }
      public void SetCount (int c) {
         count = c;
      }

      public int GetCount () {
         return count;
      }

      public void SetIndex (int c) {
         index = c;
      }

      public int GetIndex () {
         return index;
      }

      public void SetLevel (int c) {
         // With a parent, the level is forwarded to it and this node's own level field is left as
         // it is.
         if (GetParent () != null)
            GetParent ().SetLevel (c);
         else
            level = c;
      }

      public int GetLevel () {
         return level;
      }

      public bool IsNull () {
         // A node with no value yet counts as null.
         return current == null || current.IsNull ();
      }

      public int GetKeyIndex () {
         if (current != null)
            return current.GetKeyIndex ();

         return AppConfig.KeyKind.X.S ();
      }

      public virtual int GetSortIndex () {
         if (current != null)
            return current.GetSortIndex ();

         // -99 marks a node that has no value.
         return -99;
      }

      public virtual void SetJoin (IJoinNode oo,  IJoinNode noo) {}

      public virtual ItemList2<IJoinNode> GetChildren () {
         return null;
      }

      /// <summary>
      /// For IRowSource2 nodes, a parameter node matches only another parameter node, decided by
      /// NameComparer.K on the two parameter names. A leaf never matches a non-leaf. Two leaves are
      /// bound and match when CompareTo gives 0. Two non-leaves need matching column names and
      /// table aliases. Other node kinds need matching text. Non-leaves and other kinds that pass
      /// still go through QuerySource.AreEquivalent.
      /// </summary>
      public bool Matches (IRowNode pm,  IQueryContext ast) {
         if (pm is IRowSource2) {
            IRowSource2 node = (IRowSource2)pm;
           
            if (IsNullable () || node.IsNullable ()) {
               if (IsNullable () && node.IsNullable ()) {
                  SqlValueExpression sve1 = (SqlValueExpression)GetExpression (),
                                     sve2 = (SqlValueExpression)node.GetExpression ();

                  return NameComparer.K (sve1.GetParameterName (),  sve2.GetParameterName ());
               }
               return false;
            }

            if (IsLeaf () ^ node.IsLeaf ())
               return false;

            if (IsLeaf ()) {
               Bind (ast);
               node.Bind (ast);

               return 0 == CompareTo (node,  ast);
            }

            if (!NameComparer.K (GetTableName (),  node.GetTableName ()) || !NameComparer.K (GetTable ().GetAlias (),  node.GetTable ().GetAlias ()))
               return false;
         }
         else if (!NameComparer.K (GetText (),  pm.GetText ())) {
            return false;
         }

         return QuerySource.AreEquivalent (this,  pm,  ast);
      }
      public void AddItem (IRowValue o) {}

      public IRowValue GetItem () {
         return null;
      }

      public String GetText () {
         return GetTableName ();
      }

      public SqlExpression GetExpression () {
         return valueExpression;
      }

      public IRowNode[] GetArray () {
         return new IRowNode[] {this};
      }

      public static String ConstantMarker = "@Const@";

      /// <summary>
      /// Throws when no metadata has been bound or set. The message uses the qualified name, so
      /// alias t and column Id give t.Id.
      /// </summary>
      public virtual ColumnInfo GetColumnInfo (int tableOrdinal,  int typein) {
         if (columnInfo == null) {
            String name = table == null ? columnName : ((table.HasAlias () ? table.GetAlias () : table.GetName ()) + "." + columnName);
            throw new Exception ("Object with name " + name + " is not existing ");
         }
         return MetaInfo.CreateFrom (tableOrdinal,  columnInfo.GetTableName (),  columnInfo.GetTableAlias (),  columnInfo.GetColumnName (),
                                    columnInfo.GetColumnAlias (),  columnInfo);
      }

      /// <summary>
      /// Records the result ordinal and rebuilds the metadata from the output column. A * column
      /// takes the output alias as both its column and display name. Reference markers and nodes
      /// whose alias starts with the fixed prefix tested below take their column, table and alias
      /// from the output. Other nodes keep their own table name and alias.
      /// </summary>
      public void SetColumn (int ordinal,  ColumnInfo outInfo) {
         if (NameComparer.K (GetTableName (),  "*")) {
            columnName = outInfo.GetColumnAlias ();
            displayName = outInfo.GetColumnAlias ();
         }

         count = ordinal;
     
         String alias = GetAlias2 ();  String tname;
     
         if (this is ColumnResolver.ReferenceMarker || (!NameComparer.P (alias) && alias.StartsWith ("mq1234567890"))) {
            columnName = outInfo.GetColumnName ();
            tname = outInfo.GetTableName ();
            alias = outInfo.GetTableAlias ();
         }
         else {
            tname = GetTable ().GetName ();
            alias = GetAlias2 ();
         }

         // GetText returns the column name, which may have just been replaced above.
         columnInfo = MetaInfo.CreateFrom (outInfo.GetOrdinal (),  tname,  alias,  GetText (),  GetName2 (),  outInfo);
      }

      public bool IsExternal () {
         return external;
      }

      public void SetEnabled (bool yes) {
         external = yes;
      }

      public virtual bool IsDerived () {
         return false;
      }

      /// <summary>
      /// Returns the slot rather than a count.
      /// </summary>
      public int GetSize () {
         return slot;
      }

      protected void SetSlot (int l) {
         slot = l;
      }

      public NodeCollection GetMode () {
         return group;
      }
   }
}

namespace ODataProvider {
   /// <summary>
   /// Gathers per-level copies of nodes and tracks how many of them are not root.
   /// </summary>
   class NodeCollection {
      public NodeCollection () {}

      private ItemList2<IRowSource2> nodes = new ItemList2<IRowSource2> ();
      /// <summary>
      /// Stores a copy of the node made by GetOption at mlevel and tied to this collection, with
      /// its level set to usage. A parent, if any, gets SetJoin with the original and the copy. A
      /// null node fails the assertion.
      /// </summary>
      public void AddNode (int mlevel,  int usage,  IRowSource2 cnode) {
         Assertions.Check (cnode != null);

         IRowNode parent = cnode.GetParent ();
         IRowSource2 n = cnode.GetOption (mlevel,  this);

         n.SetLevel (usage);

         if (parent != null)
            parent.SetJoin (cnode,  n);

         nodes.Add (n);
      }

      /// <summary>
      /// Needs at least two stored nodes that are not root; a single non-root node gives false.
      /// </summary>
      public bool HasMultipleActive () {
         int c = 0;
         using (ItemEnumerator<IRowSource2> v = nodes.A()) {
            while (v.MoveNext ()) {
               IRowSource2 n = v.Current;
               if (!n.IsRoot ())
                  ++c;
            }
         }
         return c > 1;
      }

      public ItemList2<IRowSource2> GetNodes () {
         return nodes;
      }
   }
}
