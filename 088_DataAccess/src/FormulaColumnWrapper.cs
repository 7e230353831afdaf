/*
 * Models query columns and SQL statements for a layer that rewrites and evaluates queries. Column
 * objects either read their value from a row list by index or hold a constant or parameter value
 * resolved from the query context; a sub-query column gets its value by running its own query.
 * QueryExpressionBase keeps the shared column state, and each subclass supplies a bare copy
 * through CreateInstance, which CloneAt then fills in and ExpressionCollection stores.
 * StatementNode.ApplyCore visits a node's children before the node itself and hands each node to a
 * ResultBuilder through Map2222. That call sends a node with no inner result to ResolveStatement
 * and every other node to ResolveChild, which either writes SQL into a sink or builds a chain of
 * join sessions from table group 0 of the sink.
 */
using System.Collections.Generic;

namespace DataAccess
{
  /// <summary>
  /// Column whose main expression is a formula column. It writes itself out as SQL built by the
  /// SqlBuilder rather than as a bracketed name, and it always reports itself as computed.
  /// </summary>
  internal class FormulaColumnWrapper : ColumnExpression, ColumnSource, ColumnLink, ColumnProvider, IValueStore, IRowItem
  {
    /// <summary>
    /// The formula column is passed in as a plain SqlColumn, so ColumnExpression reads its value
    /// expression, name, alias and pseudo-column metadata in the usual way.
    /// </summary>
    public FormulaColumnWrapper(EvdeFen.Sql.SqlFormulaColumn column, ColumnProvider source, EvdeFen.Sql.SqlTable table) : base((EvdeFen.Sql.SqlColumn)column, source, table)
    {
    }
    
    /// <summary>
    /// The copy goes through ColumnExpression's copy constructor, which carries over the row index,
    /// the position (forwarded to the source if there is one) and the pseudo flag.
    /// </summary>
    protected FormulaColumnWrapper(FormulaColumnWrapper toCopy) : base((ColumnSource)toCopy)
    {
    }
    /// <summary>
    /// Called by CloneAt, which then overwrites the value, the indices and the main expression of
    /// the instance returned here.
    /// </summary>
    protected override QueryExpressionBase CreateInstance()
    {
      return new FormulaColumnWrapper(this);
    }
    /// <summary>
    /// Puts the main expression into a one-element column collection and appends whatever
    /// BuildColumns makes of it. The cast requires the main expression to be a SqlFormulaColumn,
    /// which the public constructor ensures.
    /// </summary>
    public override TextBuffer Rewrite(TextBuffer builder)
    {
      EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
      EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
      columns.Add((EvdeFen.Sql.SqlFormulaColumn)this.GetMainExpression());
      return builder.Append(sqlBuilder.BuildColumns(columns));
    }
    public override bool IsComputed()
    {
      return true;
    }
    /// <summary>
    /// The base call throws while no column info has been resolved. The result is then rebuilt with
    /// an empty table name and an empty table alias, keeping only the column name and alias, so the
    /// formula is not tied to any table.
    /// </summary>
    public override EvdeFen.Sql.ColumnInfo GetColumnInfo(int ordinal, int columnSize)
    {
      EvdeFen.Sql.ColumnInfo info = base.GetColumnInfo(ordinal, columnSize);
      return EvdeFen.Sql.MetaInfo.CreateFrom(ordinal, "", "", info.GetColumnName(), info.GetColumnAlias(), info);
    }
  }

}
namespace DataAccess
{
  internal partial class QuantifierState
  {
    /// <summary>
    /// The code compares these with == only, never as bit flags, so Four (value 4) is just a third
    /// distinct kind.
    /// </summary>
    internal enum QuantifierKind
    {
      None = 0,
      Rows = 1,
      Second = 2,
      Four = 4
    }

    // Fields
    private QuantifierKind kind;
    /// <summary>
    /// Stays -1 for None, and also for Second when the constructor is given no limit.
    /// </summary>
    private int limit = -1;
    
    // Constructors
    public QuantifierState(QuantifierKind kind) : this(kind, -1)
    {
    }
    /// <summary>
    /// Normalizes the limit by kind. For Rows and Four a limit of zero or less becomes 1, so (Rows,
    /// -1) and (Rows, 0) both store 1. Second keeps its limit as given, but with a limit of 1 it
    /// becomes Rows. None ignores the limit and keeps -1.
    /// </summary>
    public QuantifierState(QuantifierKind kind, int limit)
    {
      if (kind == QuantifierKind.Rows || kind == QuantifierKind.Four)
      {
          this.limit = limit;
          if (this.limit <= 0)
          {
              this.limit = 1;
          }
      }
      else if (kind == QuantifierKind.Second)
      {
          this.limit = limit;
          if (this.limit == 1)
          {
              // Only the parameter is changed here; the field is assigned from it at the end, so
              // the conversion to Rows takes effect.
              kind = QuantifierKind.Rows;
          }
      }
      
      this.kind = kind;
    }
    public bool HasState()
    {
      return this.kind != QuantifierKind.None;
    }
    public bool IsRowBased()
    {
      // Second counts as row based, and so does Rows.
      return this.kind == QuantifierKind.Rows || this.kind == QuantifierKind.Second;
    }
    public bool IsSecondMode()
    {
      return this.kind == QuantifierKind.Second;
    }
    public bool IsFourMode()
    {
      return this.kind == QuantifierKind.Four;
    }
    public int GetLimit()
    {
      return this.limit;
    }
    /// <summary>
    /// Compares the kind and the limit after normalization, so states built as (Second, 1) and
    /// (Rows, 1) are equal.
    /// </summary>
    public override bool Equals(object other)
    {
      return other is QuantifierState && ((QuantifierState)other).kind == this.kind && ((QuantifierState)other).limit == this.limit;
    }
  }

}
namespace DataAccess
{
  internal abstract partial class QueryExpressionBase : ColumnSource, ColumnLink, ColumnProvider, IValueStore, IRowItem
  {
    // Fields
    public static string ConstantMarker = "@Const@";
    /// <summary>
    /// Parent that the Is* queries and SetPosition delegate to; when it is null those queries
    /// answer false.
    /// </summary>
    private ColumnProvider parentSource;
    /// <summary>
    /// Current value of the column. Resolve sets it for a literal or a parameter, and LoadValue
    /// sets it from the row list for a plain column. CloneAt hands the same reference to each
    /// clone.
    /// </summary>
    private IRowItem value;
    /// <summary>
    /// A non-null value here marks a literal or parameter column rather than a table column.
    /// </summary>
    private EvdeFen.Sql.SqlExpression valueExpression;
    private string columnName;
    private string columnAlias;
    private string tableAlias;
    private EvdeFen.Sql.SqlTable table;
    /// <summary>
    /// Filled by Resolve (literal or parameter) or by ResolveColumn (table column); GetColumnInfo
    /// throws while it is null.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo columnInfo;
    /// <summary>
    /// Makes Resolve run its work only once per instance.
    /// </summary>
    private bool resolved;
    private bool isPseudo;
    private EvdeFen.Sql.SqlExpression mainExpression;
    private ExpressionCollection expressionSet;
    /// <summary>
    /// Every index starts at -1, meaning unset. valueIndex is the slot LoadValue reads, rowIndex
    /// the slot FindValue reads, and index the slot number given by CloneAt or Assign.
    /// </summary>
    private int valueIndex = -1;
    private int rowIndex = -1;
    private int position = -1;
    private int index = -1;
    
    public abstract void Assign(ColumnSource source);
    public abstract TextBuffer Rewrite(TextBuffer builder);
    protected abstract QueryExpressionBase CreateInstance();
    public abstract void Refresh();

    // Constructors
    protected QueryExpressionBase(EvdeFen.Sql.SqlExpression mainExpression, EvdeFen.Sql.SqlExpression valueExpression, string columnName, EvdeFen.Sql.SqlTable table, string columnAlias, string tableAlias, ColumnProvider parentSource)
    {
      this.valueExpression = valueExpression;
      this.mainExpression = mainExpression;
      this.columnName = columnName;
      this.table = table;
      this.columnAlias = columnAlias;
      // When no table alias is given, the table's own alias is used; the field is null when both
      // are null.
      this.tableAlias = tableAlias == null ? table == null ? null : table.GetAlias() : tableAlias;
      this.parentSource = parentSource;
    }
    /// <summary>
    /// Clone that keeps the same slot index and the same collection.
    /// </summary>
    public ColumnSource CloneForCurrent()
    {
      return this.CloneAt(this.index, this.expressionSet);
    }
    /// <summary>
    /// CreateInstance builds the subclass copy, and this method then overwrites the shared value
    /// reference, the three indices and the main expression. The column info and the resolved flag
    /// are not set here, so a clone runs Resolve's work again.
    /// </summary>
    public ColumnSource CloneAt(int newIndex, ExpressionCollection collection)
    {
      QueryExpressionBase copy = this.CreateInstance();
      copy.value = this.value;
      copy.rowIndex = this.rowIndex;
      copy.position = this.position;
      copy.valueIndex = this.valueIndex;
      copy.mainExpression = this.mainExpression;
      copy.index = newIndex;
      copy.expressionSet = collection;
      return copy;
    }
    /// <summary>
    /// Metadata for a literal or parameter column: ordinal -1, empty table fields, the given name
    /// and this column's alias. The size is the length of the value's text.
    /// </summary>
    private EvdeFen.Sql.ColumnInfo BuildValueColumnInfo(string name, int dataType, int size)
    {
      return new EvdeFen.Sql.MetaInfo(-1, "", "", "", "", name, this.GetColumnAlias(), dataType, 0, size, 0, 0, false, false, false, true, true, false, false, null, null, null);
    }
    public void SetValue(object newValue)
    {
    }
    /// <summary>
    /// Matches only by reference identity with the main expression, never by equality.
    /// </summary>
    public virtual bool Contains2(object item)
    {
      return item != null && (object)this.mainExpression == item;
    }
    /// <summary>
    /// Returns true as soon as one item matches Contains2. A null list or an empty list gives
    /// false.
    /// </summary>
    public bool ContainsAll(ItemList2<object> items)
    {
      if (items == null)
      {
          return false;
      }
      
      using (ItemEnumerator<object> cursor = items.GetCursor())
      {
          while (cursor.MoveNext())
          {
              object item = cursor.Current;
              if (this.Contains2(item))
              {
                  return true;
              }
          }
      }
      
      return false;
    }
    public bool IsParameter()
    {
      return AliasUtil.i(this.valueExpression);
    }
    public EvdeFen.Sql.SqlExpression GetMainExpression()
    {
      return this.mainExpression;
    }
    public void SetParent(ColumnProvider parent)
    {
      this.parentSource = parent;
    }
    protected void SetColumnName(string name)
    {
      this.columnName = name;
    }
    /// <summary>
    /// The table is always replaced, but the alias is only overwritten when the new table has a
    /// non-empty alias. Otherwise the old alias stays, even when newTable is null.
    /// </summary>
    public void SetTable(EvdeFen.Sql.SqlTable newTable)
    {
      this.table = newTable;
      if (newTable != null && newTable.GetAlias() != null && newTable.GetAlias().Length > 0)
      {
          this.tableAlias = newTable.GetAlias();
      }
    }
    public string GetColumnName()
    {
      return this.columnName;
    }
    public EvdeFen.Sql.SqlTable GetTable2()
    {
      return this.table;
    }
    public string GetColumnAlias()
    {
      return this.columnAlias;
    }
    public string GetTableAlias()
    {
      return this.tableAlias;
    }
    /// <summary>
    /// This and the Is* methods below answer true only when a parent source exists and it answers
    /// true.
    /// </summary>
    public virtual bool IsRootSource()
    {
      return this.GetSource() != null && this.GetSource().IsRootSource();
    }
    public virtual bool IsOuterJoinSource()
    {
      return this.GetSource() != null && this.GetSource().IsOuterJoinSource();
    }
    public bool IsGrouped()
    {
      return this.GetSource() != null && this.GetSource().IsGrouped();
    }
    public virtual bool HasValueExpression()
    {
      return this.valueExpression != null;
    }
    public bool IsDistinctSource()
    {
      return this.GetSource() != null && this.GetSource().IsDistinctSource();
    }
    public bool IsCorrelated()
    {
      return this.GetSource() != null && this.GetSource().IsCorrelated();
    }
    public bool IsUnion()
    {
      return this.GetSource() != null && this.GetSource().IsUnion();
    }
    public bool IsOrdered()
    {
      return this.GetSource() != null && this.GetSource().IsOrdered();
    }
    public void Accept(ColumnMap map)
    {
    }
    public bool IsLimited()
    {
      return this.GetSource() != null && this.GetSource().IsLimited();
    }
    public virtual ColumnProvider GetSource()
    {
      return this.parentSource;
    }
    /// <summary>
    /// Reads from the value that Resolve or LoadValue stored.
    /// </summary>
    public object GetValue()
    {
      return this.value.GetValue();
    }
    public void SetValue2(object newValue)
    {
    }
    /// <summary>
    /// Forwarded only when a value has been set; otherwise the call does nothing.
    /// </summary>
    public void SetOriginalValue(object original)
    {
      if (this.value != null)
      {
          this.value.SetOriginalValue(original);
      }
    }
    /// <summary>
    /// For a parameter, the value comes from the context's parameter of that name, and the metadata
    /// size is the length of the constant's ToString. For a literal, the expression is evaluated
    /// and its text (with "&lt;null&gt;" for null) names the column when there is no alias. For
    /// example, the unaliased literal 42 gets the name "42" and size 2, and an unaliased NULL gets
    /// "&lt;null&gt;" and size 6.
    /// </summary>
    public virtual void Resolve(IQueryContext context)
    {
      if (this.resolved)
      {
          return;
      }
      
      if (this.HasValueExpression())
      {
          bool correlated = context.IsCorrelated();
          if (this.IsParameter())
          {
              string parameterName = ((EvdeFen.Sql.SqlValueExpression)this.valueExpression).GetParameterName();
              EvdeFen.Sql.QueryParameter parameter = context.GetParameter(parameterName);
              ConstantOperand constant = new ConstantOperand(parameter.GetOriginalValue(), parameter.GetValueAsString(), parameter.GetDataType(), correlated);
              this.value = constant;
              string text = constant.ToString();
              this.columnInfo = this.BuildValueColumnInfo(parameter.GetName(), parameter.GetDataType(), text.Length);
          }
          else
          {
              EvdeFen.Sql.SqlValue evaluated = this.valueExpression.Evaluate();
              string text = evaluated.GetValueAsString("<null>");
              this.value = CreateValue(evaluated, text, correlated);
              string name = this.GetColumnAlias();
              if (name == null || name.Length == 0)
              {
                  name = text;
              }
              
              this.columnInfo = this.BuildValueColumnInfo(name, evaluated.GetDataType(), text.Length);
          }
      }
      
      // Once true, the pseudo flag stays true. It can also become true when the column info
      // carries IsPseudoColumn equal to "true", including info set earlier by ResolveColumn for a
      // plain column.
      this.isPseudo = this.isPseudo || this.columnInfo != null && SqlNames.NamesEqual(this.columnInfo.GetExtraInfo("IsPseudoColumn"), "true");
      this.resolved = true;
    }
    /// <summary>
    /// Turns an evaluated SQL value into a constant operand by value type. Only the DATETIME branch
    /// passes the correlated flag on; every other branch passes false. NULL maps to the shared
    /// ConstantOperand.Null.
    /// </summary>
    public static IRowItem CreateValue(EvdeFen.Sql.SqlValue sqlValue, string text, bool correlated)
    {
      EvdeFen.Sql.SqlValueType valueType = sqlValue.GetValueType();
      int dataType = sqlValue.GetDataType();
      if (valueType == EvdeFen.Sql.SqlValueType.BOOLEAN)
      {
          // A boolean whose original value is null keeps a null value instead of the false
          // default.
          return new ConstantOperand(sqlValue.GetOriginalValue() == null ? null : (object)sqlValue.GetValueAsBool(false), text, dataType, false);
      }
      
      if (valueType == EvdeFen.Sql.SqlValueType.DATETIME)
      {
          object original = sqlValue.GetOriginalValue();
          // Date or time objects are kept as they are; any other non-null original is converted
          // with GetValueAsDate.
          if (original is DateTimeValue || original is TimeValue)
          {
              return new ConstantOperand(original, text, dataType, correlated);
          }
          
          return new ConstantOperand((object)(original == null ? null : sqlValue.GetValueAsDate((DateTimeValue)null)), text, dataType, correlated);
      }
      
      if (valueType == EvdeFen.Sql.SqlValueType.NUMBER)
      {
          return new ConstantOperand(sqlValue.GetOriginalValue() == null ? null : sqlValue.GetValueAsNumber(0), text, dataType, false);
      }
      
      if (valueType == EvdeFen.Sql.SqlValueType.NULL)
      {
          return ConstantOperand.Null;
      }
      
      if (valueType == EvdeFen.Sql.SqlValueType.STRING)
      {
          return new ConstantOperand((object)sqlValue.GetValueAsString((string)null), text, dataType, false);
      }
      
      // Types not listed above keep their original object unchanged.
      return new ConstantOperand(sqlValue.GetOriginalValue(), text, dataType, false);
    }
    /// <summary>
    /// A pseudo column without a value slot yields Null. A literal or parameter column returns its
    /// resolved constant without reading the rows. A plain column with slot -1 yields Null;
    /// otherwise its row item is stored as the value, so GetValue, IsNull and CompareTo see it
    /// afterwards.
    /// </summary>
    public virtual IRowItem LoadValue(IRowList rows)
    {
      if (this.IsPseudo() && this.valueIndex < 0)
      {
          return ConstantOperand.Null;
      }
      
      if (!this.HasValueExpression())
      {
          if (this.valueIndex < 0)
          {
              return ConstantOperand.Null;
          }
          
          this.value = rows.GetRowAt(this.valueIndex);
      }
      
      return this.value;
    }
    /// <summary>
    /// Uses rowIndex, not valueIndex. It returns null when the slot is unset, the rows are null, or
    /// the slot is past the end: with 3 rows, slot 3 gives null.
    /// </summary>
    public virtual IRowItem FindValue(IRowList rows)
    {
      if (this.rowIndex >= 0 && rows != null && rows.Count > this.rowIndex)
      {
          return rows.GetRowAt(this.rowIndex);
      }
      
      return null;
    }
    /// <summary>
    /// Orders a missing value below any present one. Own value set but other null gives
    /// int.MaxValue; own value null but other set gives -2147483647; both null gives 0.
    /// </summary>
    public virtual int CompareTo(IRowItem other, IQueryContext context)
    {
      if (this.value != null)
      {
          if (other != null)
          {
              return this.value.CompareTo(other, context);
          }
          
          return int.MaxValue;
      }
      
      if (other != null)
      {
          return -2147483647;
      }
      
      return 0;
    }
    public void SetValueIndex(int newIndex)
    {
      this.valueIndex = newIndex;
    }
    public int GetValueIndex()
    {
      return this.valueIndex;
    }
    public void SetRowIndex(int newIndex)
    {
      this.rowIndex = newIndex;
    }
    public int GetRowIndex()
    {
      return this.rowIndex;
    }
    /// <summary>
    /// When there is a parent, only the parent's position changes. This object's own position then
    /// keeps its old value, -1 unless set earlier.
    /// </summary>
    public void SetPosition(int newPosition)
    {
      if (this.GetSource() != null)
      {
          this.GetSource().SetPosition(newPosition);
          return;
      }
      
      this.position = newPosition;
    }
    public int GetPosition()
    {
      return this.position;
    }
    /// <summary>
    /// A column with no value counts as null.
    /// </summary>
    public bool IsNull()
    {
      return this.value == null || this.value.IsNull();
    }
    public int GetHashPart()
    {
      if (this.value != null)
      {
          return this.value.GetHashPart();
      }
      
      return SessionContext.DataTypeCodes.acm.Y();
    }
    /// <summary>
    /// -99 marks a length not yet known; SubQueryValueExpression uses the same marker.
    /// </summary>
    public virtual int GetLength()
    {
      if (this.value != null)
      {
          return this.value.GetLength();
      }
      
      return -99;
    }
    public virtual void Attach(ColumnLink original, ColumnLink copy)
    {
    }
    public virtual ItemList2<ColumnLink> GetChildren()
    {
      return null;
    }
    /// <summary>
    /// Parameters match only other parameters with the same name under NamesEqual. A value column
    /// never matches a plain column. Two value columns are resolved and compared by value, and two
    /// plain columns need equal names and equal table aliases. A non-column provider is matched by
    /// name. Every case that gets past these tests must also pass FormulaColumnBase2.AreEquivalent.
    /// </summary>
    public bool IsEquivalentTo(ColumnProvider other, IQueryContext context)
    {
      if (other is ColumnSource)
      {
          ColumnSource source = (ColumnSource)other;
          if (this.IsParameter() || source.IsParameter())
          {
              if (this.IsParameter() && source.IsParameter())
              {
                  EvdeFen.Sql.SqlValueExpression ownExpression = (EvdeFen.Sql.SqlValueExpression)this.GetValueExpression();
                  EvdeFen.Sql.SqlValueExpression otherExpression = (EvdeFen.Sql.SqlValueExpression)source.GetValueExpression();
                  return SqlNames.NamesEqual(ownExpression.GetParameterName(), otherExpression.GetParameterName());
              }
              
              return false;
          }
          
          if (this.HasValueExpression() ^ source.HasValueExpression())
          {
              return false;
          }
          
          if (this.HasValueExpression())
          {
              // Both sides are resolved first so that CompareTo sees their constants; this changes
              // the state of both objects.
              this.Resolve(context);
              source.Resolve(context);
              return this.CompareTo(source, context) == 0;
          }
          
          if (!SqlNames.NamesEqual(this.GetColumnName(), source.GetColumnName()) || !SqlNames.NamesEqual(this.GetTable2().GetAlias(), source.GetTable2().GetAlias()))
          {
              return false;
          }
      }
      else if (!SqlNames.NamesEqual(this.GetName2(), other.GetName2()))
      {
          return false;
      }
      
      return FormulaColumnBase2.AreEquivalent(this, other, context);
    }
    public void Bind(IRowItem item)
    {
    }
    public IRowItem GetNullValue()
    {
      return null;
    }
    public string GetName2()
    {
      return this.GetColumnName();
    }
    public EvdeFen.Sql.SqlExpression GetValueExpression()
    {
      return this.valueExpression;
    }
    public ColumnProvider[] GetSources()
    {
      return new ColumnProvider[] { this };
    }
    /// <summary>
    /// Throws while unresolved, naming the column with its table alias, or else the table name, as
    /// qualifier: alias "t" and column "id" give "t.id". Otherwise it copies the stored info under
    /// the requested ordinal.
    /// </summary>
    public virtual EvdeFen.Sql.ColumnInfo GetColumnInfo(int ordinal, int columnSize)
    {
      if (this.columnInfo == null)
      {
          string name = this.table == null ? this.columnName : (this.table.HasAlias() ? this.table.GetAlias() : this.table.GetName()) + "." + this.columnName;
          throw new System.Exception("Object with name " + name + " is not existing ");
      }
      
      return EvdeFen.Sql.MetaInfo.CreateFrom(ordinal, this.columnInfo.GetTableName(), this.columnInfo.GetTableAlias(), this.columnInfo.GetColumnName(), this.columnInfo.GetColumnAlias(), this.columnInfo);
    }
    /// <summary>
    /// A "*" column takes the alias from the result metadata as both its name and its alias.
    /// Wildcard columns, and columns whose table alias starts with the fixed prefix tested below,
    /// take the name, table and table alias from that metadata; other columns keep their own table
    /// and alias. GetName2 is read after any rename, so the stored info carries the new name.
    /// </summary>
    public void ResolveColumn(int newValueIndex, EvdeFen.Sql.ColumnInfo info)
    {
      if (SqlNames.NamesEqual(this.GetColumnName(), "*"))
      {
          this.columnName = info.GetColumnAlias();
          this.columnAlias = info.GetColumnAlias();
      }
      
      this.valueIndex = newValueIndex;
      string aliasOfTable = this.GetTableAlias();
      string nameOfTable;
      if (this is SelectBinder.WildcardColumn || !SqlNames.IsNullOrEmpty(aliasOfTable) && aliasOfTable.StartsWith("mq1234567890"))
      {
          this.columnName = info.GetColumnName();
          nameOfTable = info.GetTableName();
          aliasOfTable = info.GetTableAlias();
      }
      else
      {
          nameOfTable = this.GetTable2().GetName();
          aliasOfTable = this.GetTableAlias();
      }
      
      this.columnInfo = EvdeFen.Sql.MetaInfo.CreateFrom(info.GetOrdinal(), nameOfTable, aliasOfTable, this.GetName2(), this.GetColumnAlias(), info);
    }
    public bool IsPseudo()
    {
      return this.isPseudo;
    }
    public void SetPseudo(bool pseudo)
    {
      this.isPseudo = pseudo;
    }
    public virtual bool IsComputed()
    {
      return false;
    }
    public int GetIndex()
    {
      return this.index;
    }
    protected void SetIndex(int newIndex)
    {
      this.index = newIndex;
    }
    public ExpressionCollection GetExpressionSet()
    {
      return this.expressionSet;
    }
  }

}
namespace DataAccess
{
  /// <summary>
  /// Ordered list of clones made by AddNode; the nodes passed in are never stored themselves.
  /// </summary>
  internal class ExpressionCollection
  {
    // Fields
    private ItemList2<ColumnSource> nodes = new ItemList2<ColumnSource>();
    
    /// <summary>
    /// The clone is bound to this collection with the given slot index, and then positioned.
    /// Because a clone keeps the original's parent, SetPosition may move the parent instead of the
    /// clone. The parent is told about the original and its copy before the copy is appended.
    /// </summary>
    public void AddNode(int index, int position, ColumnSource node)
    {
      AssertHelper.Assert(node != null);
      ColumnProvider parent = node.GetSource();
      ColumnSource copy = node.CloneAt(index, this);
      copy.SetPosition(position);
      if (parent != null)
      {
          parent.Attach(node, copy);
      }
      
      this.nodes.Add(copy);
    }
    /// <summary>
    /// Counts the nodes that are not root sources. For example, three nodes with one root give 2,
    /// which returns true; a single non-root node gives false.
    /// </summary>
    public bool HasMultipleActive()
    {
      int count = 0;
      using (ItemEnumerator<ColumnSource> cursor = this.nodes.GetCursor())
      {
          while (cursor.MoveNext())
          {
              if (!cursor.Current.IsRootSource())
              {
                  count++;
              }
          }
      }
      
      return count > 1;
    }
    public ItemList2<ColumnSource> GetNodes()
    {
      return this.nodes;
    }
  }

}
namespace DataAccess
{
  internal class ColumnExpression : QueryExpressionBase
  {
    // Constructors
    public ColumnExpression(EvdeFen.Sql.SqlColumn column, ColumnProvider source, EvdeFen.Sql.SqlTable table) : this((EvdeFen.Sql.SqlExpression)column, column.GetValueExpr(), column.GetColumnName(), table, column.GetAlias(), null, source)
    {
      EvdeFen.Sql.SqlColumnMeta metadata = column.GetMetadata();
      if (metadata != null)
      {
          EvdeFen.Sql.ColumnInfo info = metadata.GetInfo();
          if (info != null)
          {
              this.SetPseudo(SqlNames.NamesEqual(info.GetExtraInfo("IsPseudoColumn"), "true"));
          }
      }
    }
    /// <summary>
    /// Copies name, table, aliases and source from the argument, then carries over the row index,
    /// the position and the pseudo flag.
    /// </summary>
    protected ColumnExpression(ColumnSource toCopy) : this(toCopy.GetMainExpression(), toCopy.GetValueExpression(), toCopy.GetColumnName(), toCopy.GetTable2(), ((ColumnProvider)toCopy).GetColumnAlias(), ((ColumnProvider)toCopy).GetTableAlias(), toCopy.GetSource())
    {
      this.SetRowIndex(((ColumnProvider)toCopy).GetRowIndex());
      this.SetPosition(toCopy.GetPosition());
      this.SetPseudo(((ColumnLink)toCopy).IsPseudo());
    }
    protected ColumnExpression(EvdeFen.Sql.SqlExpression mainExpression, EvdeFen.Sql.SqlExpression valueExpression, string columnName, EvdeFen.Sql.SqlTable table, string columnAlias, string tableAlias, ColumnProvider source) : base(mainExpression, valueExpression, columnName, table, columnAlias, tableAlias, source)
    {
    }
    /// <summary>
    /// Root sources are ignored. Taking over a source that already has this column's slot index
    /// raises the ambiguous-column error; otherwise the slot, name and table are adopted, and the
    /// alias changes only if the new table has one.
    /// </summary>
    public override void Assign(ColumnSource source)
    {
      if (source.IsRootSource())
      {
          return;
      }
      
      if (this.GetIndex() == source.GetIndex())
      {
          SelectBinder.ThrowAmbiguousColumn(this.GetColumnName(), this.GetTable2());
      }
      
      this.SetIndex(source.GetIndex());
      this.SetColumnName(source.GetColumnName());
      this.SetTable(source.GetTable2());
    }
    protected override QueryExpressionBase CreateInstance()
    {
      return new ColumnExpression((ColumnSource)this);
    }
    public override string ToString()
    {
      // Debug form "<name:table:alias>", with the table's own ToString in the middle.
      return string.Concat(new object[] { "<", this.GetColumnName(), ":", this.GetTable2(), ":", this.GetTableAlias(), ">" });
    }
    /// <summary>
    /// Writes alias.name with each part bracketed by AppendQuoted, or just the bracketed name when
    /// the alias is empty.
    /// </summary>
    public override TextBuffer Rewrite(TextBuffer builder)
    {
      if (!SqlNames.IsNullOrEmpty(this.GetTableAlias()))
      {
          builder = AppendQuoted(builder, this.GetTableAlias()).Append(".");
      }
      
      return AppendQuoted(builder, this.GetColumnName());
    }
    public override void Refresh()
    {
    }
    /// <summary>
    /// The identifier first goes through IdentifierQuoter.i with the bracket pair and is then
    /// wrapped in "[" and "]".
    /// </summary>
    public static TextBuffer AppendQuoted(TextBuffer builder, string identifier)
    {
      identifier = IdentifierQuoter.i(identifier, "[", "]");
      builder.Append("[").Append(identifier).Append("]");
      return builder;
    }
  }

}
namespace DataAccess
{
  internal sealed class TrackedSelectStatement : EvdeFen.Sql.SqlSelectStatement
  {
    /// <summary>
    /// Only two underlying values exist: every other member is an alias of First or Second, so
    /// IsFirstKind and IsSecondKind cannot tell the aliases apart.
    /// </summary>
    internal enum SubqueryMode
    {
      First = 0,
      Second = 1,
      // The callers' names, paired by 087's twin SelectSnapshot (First its unflagged copy, pushed directly; Second flagged):
      // QuerySlicer's slices are unflagged there, QueryPlanner's subquery (SelectRewriter2's B) flagged, and AggregateViewRule's
      // plain inner query (None) is told from the one over all tables and formulas.
      None = First,
      /// <summary>
      /// Same value as Second.
      /// </summary>
      AllTablesAndFormula = Second,
      B = Second,
      // EmptySelectListRewriter's inner query is flagged as QueryPlanner's subquery, its outer query not (087's SelectSnapshot(outer, false, false)).
      Nested = Second,
      Default = First
    }

    // Fields
    private bool distinct;
    private SubqueryMode mode;
    /// <summary>
    /// Column list kept by this wrapper alone, separate from the base statement's own columns.
    /// </summary>
    private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
    
    // Constructors
    public TrackedSelectStatement(EvdeFen.Sql.SqlSelectStatement statement) : this(statement, statement is TrackedSelectStatement ? ((TrackedSelectStatement)statement).distinct : true, statement is TrackedSelectStatement ? ((TrackedSelectStatement)statement).mode : SubqueryMode.First)
    {
    }
    /// <summary>
    /// The one-argument form takes the distinct flag and mode from a tracked statement, or true and
    /// First from any other statement. The fields are set before Copy runs, because Copy is called
    /// from here.
    /// </summary>
    public TrackedSelectStatement(EvdeFen.Sql.SqlSelectStatement statement, bool distinct, SubqueryMode mode) : base(statement.GetDialectProcessor())
    {
      this.distinct = distinct;
      this.mode = mode;
      this.Copy(statement);
    }
    public EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetColumns()
    {
      return this.columns;
    }
    /// <summary>
    /// Goes through the one-argument constructor, so the distinct flag, the mode and a cloned
    /// column list carry over.
    /// </summary>
    public override object Clone()
    {
      return new TrackedSelectStatement((EvdeFen.Sql.SqlSelectStatement)this);
    }
    /// <summary>
    /// A tracked source gives a cloned column list; any other source resets the list to empty.
    /// </summary>
    protected override void Copy(EvdeFen.Sql.SqlStatement statement)
    {
      base.Copy(statement);
      if (statement is TrackedSelectStatement)
      {
          this.columns = (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)((TrackedSelectStatement)statement).columns.Clone();
          return;
      }
      
      this.columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
    }
    public bool IsDistinct()
    {
      return this.distinct;
    }
    public bool IsFirstKind()
    {
      return this.mode == SubqueryMode.First;
    }
    public bool IsSecondKind()
    {
      return this.mode == SubqueryMode.Second;
    }
  }

}
namespace DataAccess
{
  /// <summary>
  /// Union statement built on the source's left side and then copied from it, with an operator
  /// string and an ALL flag stored beside it for callers to read.
  /// </summary>
  internal sealed class NamedUnionStatement : EvdeFen.Sql.SqlSelectUnionStatement
  {
    // Fields
    private string unionOperator;
    private bool isAll;
    
    // Constructors
    public NamedUnionStatement(EvdeFen.Sql.SqlSelectUnionStatement statement, string unionOperator, bool isAll) : base(statement.GetLeft(), statement.GetDialectProcessor())
    {
      this.Copy(statement);
      this.unionOperator = unionOperator;
      this.isAll = isAll;
    }
    public string GetOperator()
    {
      return this.unionOperator;
    }
    public bool IsAll()
    {
      return this.isAll;
    }
  }

}
namespace DataAccess
{
  /// <summary>
  /// Statement that only groups sub-queries, with no dialect (base(null)). Ordering is dropped:
  /// SetOrderBy ignores its argument and GetOrderBy returns null.
  /// </summary>
  internal abstract class CompositeQueryStatement : EvdeFen.Sql.SqlQueryStatement
  {
    // Fields
    private ItemList2<EvdeFen.Sql.SqlQueryStatement> subQueries = new ItemList2<EvdeFen.Sql.SqlQueryStatement>();
    
    // Constructors
    protected CompositeQueryStatement() : base(null)
    {
    }
    public void AddSubQuery(EvdeFen.Sql.SqlQueryStatement statement)
    {
      this.subQueries.Add(statement);
    }
    public ItemList2<EvdeFen.Sql.SqlQueryStatement> GetSubQueries()
    {
      return this.subQueries;
    }
    public override void SetOrderBy(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> orderBy)
    {
    }
    public override EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlOrderSpec> GetOrderBy()
    {
      return null;
    }
    /// <summary>
    /// The visitor is passed to each sub-query in the order they were added, never to this
    /// statement itself.
    /// </summary>
    public override void Accept(EvdeFen.Sql.ISqlQueryVisitor visitor)
    {
      using (ItemEnumerator<EvdeFen.Sql.SqlQueryStatement> cursor = this.subQueries.GetCursor())
      {
          while (cursor.MoveNext())
          {
              cursor.Current.Accept(visitor);
          }
      }
    }
  }

}
namespace DataAccess
{
  internal class UnionQueryStatement : CompositeQueryStatement
  {
    /// <summary>
    /// Each sub-query is cloned through its own Clone and added before Copy brings over the base
    /// statement state.
    /// </summary>
    public override object Clone()
    {
      UnionQueryStatement copy = new UnionQueryStatement();
      using (ItemEnumerator<EvdeFen.Sql.SqlQueryStatement> cursor = this.GetSubQueries().GetCursor())
      {
          while (cursor.MoveNext())
          {
              EvdeFen.Sql.SqlQueryStatement subQuery = cursor.Current;
              copy.AddSubQuery((EvdeFen.Sql.SqlQueryStatement)subQuery.Clone());
          }
      }
      
      copy.Copy(this);
      return copy;
    }
  }

}
namespace DataAccess
{
  internal class LimitedQueryStatement : CompositeQueryStatement
  {
    // Fields
    private int limit;
    
    // Constructors
    public LimitedQueryStatement(int limit)
    {
      // The limit is stored as given, without any range check.
      this.limit = limit;
    }
    public override object Clone()
    {
      LimitedQueryStatement copy = new LimitedQueryStatement(this.limit);
      using (ItemEnumerator<EvdeFen.Sql.SqlQueryStatement> cursor = this.GetSubQueries().GetCursor())
      {
          while (cursor.MoveNext())
          {
              EvdeFen.Sql.SqlQueryStatement subQuery = cursor.Current;
              copy.AddSubQuery((EvdeFen.Sql.SqlQueryStatement)subQuery.Clone());
          }
      }
      
      copy.Copy(this);
      return copy;
    }
    public int GetLimit()
    {
      return this.limit;
    }
  }

}
namespace DataAccess
{
  /// <summary>
  /// Node in a tree of statements: it wraps an inner binding result, owns a list of child results,
  /// and carries one statement and one context item.
  /// </summary>
  internal abstract class StatementNode<TItem> : DelegatingWrapper<TItem>
  {
    // Fields
    private ItemList2<IBindingResult<TItem>> children;
    private EvdeFen.Sql.SqlStatement statement;
    private TItem item;
    
    protected abstract void WriteNode(int depth, IQueryResultSink sink);

    // Constructors
    protected StatementNode(TItem item, EvdeFen.Sql.SqlStatement statement, IBindingResult<TItem> inner) : base(inner)
    {
      this.children = new ItemList2<IBindingResult<TItem>>();
      this.statement = statement;
      this.item = item;
    }
    private EvdeFen.Sql.SqlTable GetTable()
    {
      return this.GetTableOf(this.GetStatement());
    }
    internal TItem GetItem()
    {
      return this.item;
    }
    public ItemList2<IBindingResult<TItem>> GetChildren()
    {
      return this.children;
    }
    public EvdeFen.Sql.SqlStatement GetStatement()
    {
      return this.statement;
    }
    /// <summary>
    /// Counts the links in the inner chain: a node with no inner result is depth 0, and one whose
    /// inner has no inner is depth 1.
    /// </summary>
    protected int GetDepth()
    {
      int depth = 0;
      IBindingResult<TItem> node = this.GetInner();
      while (node != null)
      {
          node = node.GetInner();
          depth++;
      }
      
      return depth;
    }
    /// <summary>
    /// Any exception raised by ClearChildren, including one from an override, is swallowed.
    /// </summary>
    protected void TryClearChildren()
    {
      try
      {
          this.ClearChildren(this.children);
      }
      catch (System.Exception)
      {
      }
    }
    protected virtual void ClearChildren(ItemList2<IBindingResult<TItem>> nodes)
    {
      nodes.Clear();
    }
    /// <summary>
    /// Children are mapped before this node, so a builder sees child nodes first and the root last;
    /// the value returned by Map2222 is discarded.
    /// </summary>
    protected override void ApplyCore<TResult>(IMapper<TResult, TItem> mapper)
    {
      using (ItemEnumerator<IBindingResult<TItem>> cursor = this.GetChildren().GetCursor())
      {
          while (cursor.MoveNext())
          {
              cursor.Current.Apply<TResult>(mapper);
          }
      }
      
      mapper.Map2222(this, this.GetItem());
    }
    /// <summary>
    /// Registers this node's tables, writes the subtree, and only then enables the sink, which
    /// SingleTableBuilder keeps disabled until this point.
    /// </summary>
    public void Generate(IQueryResultSink sink)
    {
      this.Prepare(sink);
      this.WriteTree(0, sink);
      sink.SetEnabled(true);
    }
    /// <summary>
    /// The tables are grouped under the inner-chain depth from GetDepth, not under the tree depth
    /// used by WriteTree.
    /// </summary>
    public void Prepare(IQueryResultSink sink)
    {
      ItemList2<EvdeFen.Sql.SqlTable> tables = this.GetTables(sink, this.GetStatement());
      sink.AddTableGroup(this.GetDepth(), tables);
    }
    /// <summary>
    /// Statement children are written first one level deeper, children of other types are skipped,
    /// and this node is written last.
    /// </summary>
    private void WriteTree(int depth, IQueryResultSink sink)
    {
      using (ItemEnumerator<IBindingResult<TItem>> cursor = this.GetChildren().GetCursor())
      {
          while (cursor.MoveNext())
          {
              IBindingResult<TItem> child = cursor.Current;
              if (child is StatementNode<TItem>)
              {
                  ((StatementNode<TItem>)child).WriteTree(depth + 1, sink);
              }
          }
      }
      
      this.WriteNode(depth, sink);
    }
    /// <summary>
    /// Returns at most one table, the statement's own, and an empty list when it has none.
    /// </summary>
    protected virtual ItemList2<EvdeFen.Sql.SqlTable> GetTables(IQueryResultSink sink, EvdeFen.Sql.SqlStatement sqlStatement)
    {
      ItemList2<EvdeFen.Sql.SqlTable> tables = new ItemList2<EvdeFen.Sql.SqlTable>();
      EvdeFen.Sql.SqlTable table = this.GetTable();
      if (table != null)
      {
          tables.Add(table);
      }
      
      return tables;
    }
    protected virtual EvdeFen.Sql.SqlTable GetTableOf(EvdeFen.Sql.SqlStatement sqlStatement)
    {
      return sqlStatement.GetTable();
    }
  }

}
namespace DataAccess
{
  /// <summary>
  /// Builder whose result is one SelectRewriter2 sink shared by every node of the tree.
  /// </summary>
  internal class SingleTableBuilder : ResultBuilder<IQueryResultSink, IQueryContext>
  {
    // Fields
    private IQueryResultSink result;
    
    // Constructors
    internal SingleTableBuilder(IQueryContext context) : base(context)
    {
    }
    /// <summary>
    /// Called from the ResultBuilder constructor, so the sink is created here rather than in this
    /// class's constructor body, and it starts disabled.
    /// </summary>
    protected override void Initialize(IQueryContext context)
    {
      this.result = new SelectRewriter2(context);
      this.SetResultEnabled(false);
    }
    public override IQueryResultSink GetResult()
    {
      return this.result;
    }
    private void SetResultEnabled(bool enabled)
    {
      this.GetResult().SetEnabled(enabled);
    }
    /// <summary>
    /// Each non-root statement node only registers its tables; the root node's Generate later
    /// writes the SQL.
    /// </summary>
    protected override IQueryResultSink ResolveChild(IBindingResult<IQueryContext> node, IQueryContext context)
    {
      if (node is StatementNode<IQueryContext>)
      {
          ((StatementNode<IQueryContext>)node).Prepare(this.GetResult());
      }
      
      return this.GetResult();
    }
    /// <summary>
    /// Reached for the root, which ApplyCore visits last, so every child has already registered its
    /// tables.
    /// </summary>
    protected override IQueryResultSink ResolveStatement(StatementNode<IQueryContext> node, IQueryContext context)
    {
      node.Generate(this.GetResult());
      return this.GetResult();
    }
  }

}
namespace DataAccess
{
  internal class JoinTreeBuilder : ResultBuilder<IJoinSession, IQueryContext>
  {
    // Fields
    private static int defaultBound = 10;
    private IQueryResultSink sink;
    private IJoinSession root;
    private EvaluationContext context;
    
    // Constructors
    internal JoinTreeBuilder(IQueryContext queryContext, EvaluationContext context, IQueryResultSink sink) : base(queryContext)
    {
      this.context = context;
      this.sink = sink;
    }
    public override IJoinSession GetResult()
    {
      return this.root;
    }
    /// <summary>
    /// The first session of the chain becomes the result, and its columns are then set from the
    /// sink starting at 0.
    /// </summary>
    private IJoinSession CreateJoinTree(StatementNode<IQueryContext> node)
    {
      this.root = this.BuildJoinTree(node);
      this.root.SetColumns(this.sink, 0, null);
      return this.root;
    }
    /// <summary>
    /// The limit is forced to 1 when FlagTests.HasFlag8 holds for the depth read through the sink;
    /// otherwise it and the offset come from the statement.
    /// </summary>
    private void ApplyBounds(IJoinSession session, StatementNode<IQueryContext> node)
    {
      int limit = FlagTests.HasFlag8(this.sink.Ne().GetDepth()) ? 1 : this.GetLimitValue(node);
      int offset = this.GetOffsetValue(node);
      int bound = defaultBound;
      int joinState = this.sink.Ne().GetJoinState().E();
      session.SetBounds(limit, offset, bound, joinState);
    }
    /// <summary>
    /// Table group 0 must already hold at least one table. Each later table gets a session typed by
    /// the previous table's join and is chained through MergeTable. Tables are collected into the
    /// visited set until a full join or a join of the enum's default value is seen; a right or full
    /// join clears the set. For example, with A joined right and B joined by any other type (not
    /// full, not default), the set ends as {B, C}.
    /// </summary>
    protected virtual IJoinSession BuildJoinTree(StatementNode<IQueryContext> node)
    {
      IList<EvdeFen.Sql.SqlTable> tables = this.sink.GetTableGroup(0);
      EvdeFen.Sql.SqlTable table = tables[0];
      EvdeFen.Sql.SqlJoin join = table.GetJoin();
      IJoinSession first = this.CreateSession(node.GetStatement(), node.GetItem(), table, EvdeFen.Sql.JoinType.NONE);
      HashSet<EvdeFen.Sql.SqlTable> visited = new HashSet<EvdeFen.Sql.SqlTable>();
      bool defaultJoinSeen = false;
      bool fullJoinSeen = false;
      IJoinSession current = first;
      for (int i = 1; i < tables.Count; i++)
      {
          if (!(defaultJoinSeen | fullJoinSeen))
          {
              visited.Add(table);
          }
          
          EvdeFen.Sql.JoinType joinType = join.GetJoinType();
          if (joinType == EvdeFen.Sql.JoinType.RIGHT)
          {
              visited.Clear();
          }
          else if (joinType == EvdeFen.Sql.JoinType.FULL)
          {
              fullJoinSeen = true;
              visited.Clear();
          }
          else if (joinType == default(EvdeFen.Sql.JoinType))
          {
              defaultJoinSeen = true;
          }
          
          // The join type used for this table was read from the previous table's join, which is
          // then replaced by this table's join.
          EvdeFen.Sql.SqlTable next = tables[i];
          IJoinSession session = this.CreateSession(node.GetStatement(), node.GetItem(), next, joinType);
          current.MergeTable(session);
          current = session;
          join = next.GetJoin();
          table = next;
      }
      
      // The last table is added after the loop, under the same condition as in the loop.
      if (!(defaultJoinSeen | fullJoinSeen))
      {
          visited.Add(table);
      }
      
      this.sink.Ne().SetVisitedTables(visited);
      this.ApplyBounds(first, node);
      return first;
    }
    /// <summary>
    /// Both readers cast to SqlSelectStatement, so the root statement must be one unless a subclass
    /// overrides them.
    /// </summary>
    protected virtual int GetLimitValue(StatementNode<IQueryContext> node)
    {
      return ((EvdeFen.Sql.SqlSelectStatement)node.GetStatement()).GetLimit();
    }
    protected virtual int GetOffsetValue(StatementNode<IQueryContext> node)
    {
      return ((EvdeFen.Sql.SqlSelectStatement)node.GetStatement()).GetOffset();
    }
    private IJoinSession CreateSession(EvdeFen.Sql.SqlStatement statement, IQueryContext queryContext, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.JoinType joinType)
    {
      return this.context.B(statement, queryContext, table, joinType);
    }
    protected override IJoinSession ResolveStatement(StatementNode<IQueryContext> node, IQueryContext queryContext)
    {
      return this.CreateJoinTree(node);
    }
    /// <summary>
    /// Child nodes build nothing; only the root produces the join tree.
    /// </summary>
    protected override IJoinSession ResolveChild(IBindingResult<IQueryContext> node, IQueryContext queryContext)
    {
      return null;
    }
    /// <summary>
    /// Nothing to do here: the fields are assigned in the constructor body, which runs after the
    /// base constructor has called this method.
    /// </summary>
    protected override void Initialize(IQueryContext queryContext)
    {
    }
  }

}
namespace DataAccess
{
  /// <summary>
  /// Maps statement-tree nodes to a result. Initialize runs once from the constructor, before any
  /// derived constructor body, so at that point a subclass sees only its field initializers.
  /// </summary>
  internal abstract class ResultBuilder<TResult, TContext> : IMapper<TResult, TContext>
  {
    public abstract TResult GetResult();
    protected abstract TResult ResolveChild(IBindingResult<TContext> node, TContext context);
    protected abstract TResult ResolveStatement(StatementNode<TContext> node, TContext context);
    protected abstract void Initialize(TContext context);

    // Constructors
    protected ResultBuilder(TContext context)
    {
      this.Init(context);
    }
    private TResult ResolveChildNode(IBindingResult<TContext> node, TContext context)
    {
      return this.ResolveChild(node, context);
    }
    private TResult ResolveStatementNode(StatementNode<TContext> node, TContext context)
    {
      return this.ResolveStatement(node, context);
    }
    /// <summary>
    /// A node with no inner result is taken as the root and must be a StatementNode, or the cast
    /// throws; every other node goes to ResolveChild.
    /// </summary>
    public TResult Map2222(IBindingResult<TContext> node, TContext context)
    {
      if (node.GetInner() == null)
      {
          return this.ResolveStatementNode((StatementNode<TContext>)node, context);
      }
      
      if (node != null)
      {
          return this.ResolveChildNode(node, context);
      }
      
      return default(TResult);
    }
    private void Init(TContext context)
    {
      this.Initialize(context);
    }
  }

}
namespace DataAccess
{
  /// <summary>
  /// Column whose value is the result of running its sub-query, with the last result cached and
  /// metadata built from its alias.
  /// </summary>
  internal abstract class SubQueryValueExpression : AliasedColumn
  {
    // Fields
    private EvdeFen.Sql.SqlSubQueryExpression subQuery;
    private EvaluationContext context;
    private IQueryContext queryContext;
    private IRowItem cachedValue;
    private string alias;
    /// <summary>
    /// When false, LoadValue drops the cached value before each evaluation, so the sub-query runs
    /// again.
    /// </summary>
    private bool cacheValue;
    private bool isOuterJoinSource;
    private EvdeFen.Sql.SqlStatement statement;
    
    protected abstract QueryExpressionBase CreateSubQueryCopy(EvdeFen.Sql.SqlSubQueryExpression subQuery, string alias, ColumnProvider source, bool isOuterJoinSource, EvaluationContext context, IQueryContext queryContext);
    protected abstract bool ValidateResult(EvdeFen.Sql.IResultSet result);
    protected abstract IRowItem ReadResult(EvdeFen.Sql.IResultSet result);

    // Constructors
    internal SubQueryValueExpression(EvdeFen.Sql.SqlSubQueryExpression subQuery, string alias, ColumnProvider source, bool isOuterJoinSource, bool cacheValue, EvaluationContext context, IQueryContext queryContext) : base((EvdeFen.Sql.SqlExpression)subQuery, source, alias, alias)
    {
      this.subQuery = subQuery;
      EvdeFen.Sql.IDataAccess candidate = context.yG();
      try
      {
          for (; candidate != null && !(candidate is EvaluationContext); candidate = candidate.GetNext())
          {
          }
      }
      catch (System.Exception)
      {
      }
      
      this.context = candidate == null ? context : (EvaluationContext)candidate;
      this.queryContext = queryContext;
      this.alias = alias;
      this.cacheValue = cacheValue;
      this.isOuterJoinSource = isOuterJoinSource;
    }
    protected EvdeFen.Sql.ColumnInfo CreateMetaColumn(int ordinal, int dataType)
    {
      // The alias fills both the name and the label slots, with the given data type and a fixed
      // size of 2000.
      return new EvdeFen.Sql.MetaInfo(ordinal, "", "", this.GetAliasOrName(), this.GetAliasOrName(), this.alias, this.alias, dataType, 0, 2000, 0, 0, false, false, false, true, true, false, false, null, null, null);
    }
    /// <summary>
    /// The default ignores its dataType argument and always uses type code 16.
    /// </summary>
    protected virtual EvdeFen.Sql.ColumnInfo CreateColumnInfo(int ordinal, int dataType)
    {
      return this.CreateMetaColumn(ordinal, 16);
    }
    /// <summary>
    /// The sub-query is parsed from its statement and built against the query context's root node,
    /// with any conditions passed through.
    /// </summary>
    protected virtual FormulaQuery BuildQuery(EvdeFen.Sql.SqlQueryStatement query, ConditionBatch conditions)
    {
      return this.context.t(this.queryContext.GetRootNode(), new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)query), null, conditions);
    }
    /// <summary>
    /// By default a cached value never goes stale, so only LoadValue with caching off forces a new
    /// run.
    /// </summary>
    protected virtual bool IsCacheStale(bool reuse)
    {
      return false;
    }
    /// <summary>
    /// The statement is captured before execution so that the trace line and the error text can
    /// show it. A result that fails the subclass check is rejected with an exception naming the
    /// built SQL.
    /// </summary>
    protected virtual EvdeFen.Sql.IResultSet ExecuteSubQuery(bool reuse)
    {
      FormulaQuery query = this.CreateQuery();
      this.statement = query.GetQuery().GetQuery().GetStatement();
      if (TraceLog.K)
      {
          TraceLog.f(string.Concat((object)"*** Executing correlated or scalar sub-query *** ->\n\t", (object)this.statement));
      }
      
      EvdeFen.Sql.IResultSet result = this.context.I(query, 0, false);
      if (!this.IsValidResult(result))
      {
          string sql = EvdeFen.Sql.SqlBuilder.CreateBuilder().Build(this.statement);
          throw new System.Exception("Sub-query result is wrong or not supported: " + sql);
      }
      
      return result;
    }
    protected IQueryContext GetContext()
    {
      return this.queryContext;
    }
    /// <summary>
    /// A cached value is returned unless it is stale. The cache is cleared before running, so a
    /// failed run leaves it null. The result set is closed in finally, even when reading fails,
    /// unless the subclass keeps it open.
    /// </summary>
    protected IRowItem EvaluateValue(bool reuse)
    {
      if (this.cachedValue != null && !this.IsCacheStale(reuse))
      {
          return this.cachedValue;
      }
      
      this.cachedValue = null;
      EvdeFen.Sql.IResultSet result = null;
      try
      {
          result = this.ExecuteSubQuery(reuse);
          this.cachedValue = this.ReadValue(result);
          return this.cachedValue;
      }
      finally
      {
          if (result != null && !this.KeepsResultOpen())
          {
              result.Close();
          }
      }
    }
    public virtual bool KeepsResultOpen()
    {
      return false;
    }
    /// <summary>
    /// Reports -99 until a value has been evaluated.
    /// </summary>
    public override int GetLength()
    {
      if (this.cachedValue == null)
      {
          return -99;
      }
      
      return this.cachedValue.GetLength();
    }
    /// <summary>
    /// Counts as an outer-join source if either the parent says so or the flag given at
    /// construction is set.
    /// </summary>
    public override bool IsOuterJoinSource()
    {
      return this.GetSource() != null && this.GetSource().IsOuterJoinSource() || this.isOuterJoinSource;
    }
    public override void Attach(ColumnLink original, ColumnLink copy)
    {
    }
    public override ItemList2<ColumnLink> GetChildren()
    {
      return null;
    }
    public override bool HasValueExpression()
    {
      return true;
    }
    /// <summary>
    /// Equal (0) only to another sub-query column that shares the same main expression reference;
    /// anything else, or any exception, gives -1.
    /// </summary>
    public override int CompareTo(IRowItem other, IQueryContext context)
    {
      try
      {
          return other is SubQueryValueExpression && (object)this.GetMainExpression() == (object)((SubQueryValueExpression)other).GetMainExpression() ? 0 : -1;
      }
      catch (System.Exception)
      {
          return -1;
      }
    }
    /// <summary>
    /// The base work is skipped, since the value comes from running the sub-query, not from a
    /// constant; GetColumnInfo is overridden, so the empty column info does not throw.
    /// </summary>
    public override void Resolve(IQueryContext context)
    {
    }
    /// <summary>
    /// The row list is ignored; the value always comes from the cache or from a new run of the
    /// sub-query.
    /// </summary>
    public override IRowItem LoadValue(IRowList rows)
    {
      if (!this.cacheValue)
      {
          this.cachedValue = null;
      }
      
      return this.EvaluateValue(false);
    }
    /// <summary>
    /// Same as LoadValue, so a lookup can also run the sub-query.
    /// </summary>
    public override IRowItem FindValue(IRowList rows)
    {
      return this.LoadValue(rows);
    }
    /// <summary>
    /// The copy gets the same sub-query, alias, source, outer-join flag and contexts, but not the
    /// cached value or the cacheValue flag.
    /// </summary>
    protected override QueryExpressionBase CreateInstance()
    {
      return this.CreateSubQueryCopy(this.subQuery, this.alias, this.GetSource(), this.isOuterJoinSource, this.context, this.queryContext);
    }
    /// <summary>
    /// The second argument is passed on as a data type. If building the info throws or returns
    /// null, metadata with type code 16 is used instead.
    /// </summary>
    public override EvdeFen.Sql.ColumnInfo GetColumnInfo(int ordinal, int dataType)
    {
      EvdeFen.Sql.ColumnInfo info = null;
      try
      {
          info = this.CreateColumnInfo(ordinal, dataType);
      }
      catch (System.Exception)
      {
      }
      
      if (info != null)
      {
          return info;
      }
      
      return this.CreateMetaColumn(ordinal, 16);
    }
    private FormulaQuery CreateQuery()
    {
      return this.BuildQuery(this.subQuery.GetQuery(), null);
    }
    private bool IsValidResult(EvdeFen.Sql.IResultSet result)
    {
      return this.ValidateResult(result);
    }
    private IRowItem ReadValue(EvdeFen.Sql.IResultSet result)
    {
      return this.ReadResult(result);
    }
  }

}
namespace DataAccess
{
  /// <summary>
  /// Derives a statement from an executor and turns it into a QueryExecutor2; subclasses supply the
  /// statement and the call object.
  /// </summary>
  internal abstract class FunctionResolverBase
  {
    // Fields
    private EvdeFen.Sql.IFunctionResolver resolver;
    private FormulaQuery executor;
    
    protected abstract EvdeFen.Sql.SqlQueryStatement BuildStatement(FormulaQuery executor);
    protected abstract QueryExecutor2 CreateCall(EvaluationContext context, FormulaQuery query, bool prefetch);

    // Constructors
    protected FunctionResolverBase(FormulaQuery executor, EvdeFen.Sql.IFunctionResolver resolver)
    {
      this.resolver = resolver;
      this.executor = executor;
    }
    /// <summary>
    /// Returns a function only when the expression is a formula column and the resolver finds an
    /// aggregate function for it; every other case gives null.
    /// </summary>
    protected EvdeFen.Sql.IFunction ResolveAggregate(EvdeFen.Sql.SqlExpression expression)
    {
      if (!(expression is EvdeFen.Sql.SqlFormulaColumn))
      {
          return null;
      }
      
      EvdeFen.Sql.IFunction function = this.resolver.ResolveFunction((EvdeFen.Sql.SqlFormulaColumn)expression);
      if (function == null || !function.IsAggregateFunction())
      {
          return null;
      }
      
      return function;
    }
    /// <summary>
    /// True only for a non-null server-side function that is not an UnsupportedFunction.
    /// </summary>
    protected bool IsServerSideCall(EvdeFen.Sql.IFunction function)
    {
      return function != null && function.IsServerSideFunction() && !(function is UnsupportedFunction);
    }
    /// <summary>
    /// A null statement means there is nothing to call, and null is returned. Otherwise the
    /// statement is parsed, built with context.t against the executor, and wrapped with prefetch
    /// turned on.
    /// </summary>
    public QueryExecutor2 BuildCall(EvaluationContext context)
    {
      EvdeFen.Sql.SqlQueryStatement statement = this.BuildStatement(this.executor);
      if (statement == null)
      {
          return null;
      }
      
      FormulaQuery query = context.t(this.executor, new EvdeFen.Sql.SqlParser((EvdeFen.Sql.SqlStatement)statement), null, null);
      return this.CreateCall(context, query, true);
    }
  }

}
namespace DataAccess
{
  internal abstract class TableFunctionResolver : FunctionResolverBase
  {
    // Fields
    private EvdeFen.Sql.SqlTable table;
    
    // Constructors
    protected TableFunctionResolver(FormulaQuery executor, EvdeFen.Sql.IFunctionResolver resolver) : base(executor, resolver)
    {
    }
    /// <summary>
    /// The table held by this resolver is set on the query before the executor is created.
    /// </summary>
    protected override QueryExecutor2 CreateCall(EvaluationContext context, FormulaQuery query, bool prefetch)
    {
      query.SetTable(this.table);
      return new QueryExecutor2(context, query, prefetch);
    }
  }

}
