/*
 * Base for column nodes in a query plan. A node either reads a column from a source row or holds a
 * literal, parameter or evaluated expression value. BindTo turns an expression into an
 * IComparableValue plus column metadata, once per node. AttachColumn ties a column node to a
 * source position and metadata; ResolveValue and GetRowValue then read values per row. Many
 * predicates answer by asking the parent condition, and CloneWith copies share value, indexes and
 * original expression with their source.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal abstract partial class QueryNode : ColumnNode, ChildNode, ICondition, IAliasable, IComparableValue
	{ object IComparableValue.GetValue() { return this.GetValueData(); } void IComparableValue.StoreConverted(object v) { this.PropagateValue(v); } int IComparableValue.Compare(IComparableValue o, IQuerySettings s) { return this.CompareValue(o, s); } bool IComparableValue.IsEqualTo(IComparableValue o, IQuerySettings s) { return this.CompareValue(o, s) == 0; } bool IComparableValue.IsNull() { return this.IsEmpty(); } int IComparableValue.GetTypeCode() { return this.GetNewId(); } int IComparableValue.GetFormat() { return this.GetValueKind(); }
		/// <summary>
		/// Owning condition. The parent-based predicates return false when it is null, and
		/// SetResultIndex forwards to it.
		/// </summary>
		private ICondition parent;

		/// <summary>
		/// Set by BindTo for expression nodes. For column nodes, ResolveValue overwrites it with
		/// each row's value.
		/// </summary>
		private IComparableValue value;

		/// <summary>
		/// Position in the source row, set by AttachColumn or SetSourceIndex; -1 means not
		/// attached.
		/// </summary>
		private int sourceIndex = -1;

		/// <summary>
		/// Position used by GetRowValue; -1 means unset.
		/// </summary>
		private int columnIndex = -1;

		private int resultIndex = -1;

		/// <summary>
		/// Identity that CopyFrom uses to detect ambiguous duplicates. It is set by CloneWith or
		/// SetNodeIndex.
		/// </summary>
		private int nodeIndex = -1;

		/// <summary>
		/// A non-null value marks an expression node (literal, parameter or evaluated expression)
		/// rather than a column read from a row.
		/// </summary>
		private SqlExpression valueExpression;

		private string columnName;

		private string columnAlias;

		private string tableAlias;

		private SqlTable table;

		private ColumnInfo columnInfo;

		/// <summary>
		/// Set by the first BindTo, so later calls return at once.
		/// </summary>
		private bool bound;

		private bool pseudo;

		private SqlExpression originalExpression;

		/// <summary>
		/// Column map entry given to CloneWith and returned by GetScope.
		/// </summary>
		private SelectPlanner.ColumnMap.ColumnEntry scope;

		public static string ConstantPrefix = "@Const@";

		protected QueryNode(SqlExpression originalExpression, SqlExpression valueExpression, string columnName, SqlTable table, string columnAlias, string tableAlias, ICondition parent)
		{
			this.valueExpression = valueExpression;
			this.originalExpression = originalExpression;
			this.columnName = columnName;
			this.table = table;
			this.columnAlias = columnAlias;
			// An explicit table alias wins. Otherwise the table's alias is used, or null when
			// there is no table.
			this.tableAlias = (tableAlias == null ? (table == null ? null : table.GetAlias()) : tableAlias);
			this.parent = parent;
		}

		public ColumnNode Duplicate()
		{
			return this.CloneWith(this.nodeIndex, this.scope);
		}

		/// <summary>
		/// The subclass builds the copy through CreateCopy. Value, indexes and original expression
		/// are then assigned over, and the given node index and scope replace this node's. The copy
		/// refers to the same value object.
		/// </summary>
		public ColumnNode CloneWith(int nodeIndex, SelectPlanner.ColumnMap.ColumnEntry scope)
		{
			QueryNode copy = this.CreateCopy();
			copy.value = this.value;
			copy.columnIndex = this.columnIndex;
			copy.resultIndex = this.resultIndex;
			copy.sourceIndex = this.sourceIndex;
			copy.originalExpression = this.originalExpression;
			copy.nodeIndex = nodeIndex;
			copy.scope = scope;
			return copy;
		}

		public SqlExpression GetOriginalExpression()
		{
			return this.originalExpression;
		}

		public SqlExpression GetEvaluatedExpression()
		{
			return this.valueExpression;
		}

		public bool IsParameter()
		{
			return AliasHelper.IsParameterExpression(this.valueExpression);
		}

		public void SetParent(ICondition parent)
		{
			this.parent = parent;
		}

		protected void SetColumnName(string columnName)
		{
			this.columnName = columnName;
		}

		public void SetTable(SqlTable table)
		{
			this.table = table;
			// If the new table has no non-empty alias, the previous table alias stays.
			if (table != null && table.GetAlias() != null && table.GetAlias().Length > 0)
			{
				this.tableAlias = table.GetAlias();
			}
		}

		private ColumnInfo CreateColumnMeta(string name, int dataType, int length)
		{
			// Metadata for a value node: ordinal -1, empty table fields, the given name, this
			// node's column alias, the data type and the display length.
			return new MetaInfo(-1, "", "", "", "", name, this.GetColumnAlias(), dataType, 0, length, 0, 0, false, false, false, true, true, false, false, null, null, null);
		}

		public void Refresh(object item)
		{
		}

		public bool IsSameExpression(object item)
		{
			if (item == null)
			{
				return false;
			}
			// Reference comparison, because item is typed object.
			return this.originalExpression == item;
		}

		public bool ContainsAny(ItemList<object> items)
		{
			if (items == null)
			{
				return false;
			}
			using (ItemEnumerator2<object> enumerator = items.GetItemEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (this.IsSameExpression(enumerator.Current))
					{
						return true;
					}
				}
			}
			return false;
		}

		public string GetColumnName()
		{
			return this.columnName;
		}

		public SqlTable GetTable2()
		{
			return this.table;
		}

		public string GetColumnAlias()
		{
			return this.columnAlias;
		}

		public string GetAlias4()
		{
			return this.tableAlias;
		}

		public virtual bool IsAggregate()
		{
			// This and the similar predicates below delegate to the parent and return false for a
			// parentless node.
			return this.GetParent() != null && this.GetParent().IsAggregate();
		}

		public virtual bool HasCorrelation()
		{
			return this.GetParent() != null && this.GetParent().HasCorrelation();
		}

		public bool IsNested()
		{
			return this.GetParent() != null && this.GetParent().IsNested();
		}

		public virtual bool HasExpression()
		{
			return this.valueExpression != null;
		}

		public bool IsJoined()
		{
			return this.GetParent() != null && this.GetParent().IsJoined();
		}

		public bool HasOuterJoin()
		{
			return this.GetParent() != null && this.GetParent().HasOuterJoin();
		}

		public bool IsOrdered()
		{
			return this.GetParent() != null && this.GetParent().IsOrdered();
		}

		public void ApplyOptions(IHint hint)
		{
		}

		public bool HasWhere()
		{
			return this.GetParent() != null && this.GetParent().HasWhere();
		}

		public virtual ICondition GetParent()
		{
			return this.parent;
		}

		public object GetValueData()
		{
			return this.value.GetValueData();
		}

		public void UpdateValue(object item)
		{
		}

		public void PropagateValue(object item)
		{
			if (this.value != null)
			{
				this.value.PropagateValue(item);
			}
		}

		public virtual void BindTo(IQueryContext context)
		{
			string name;
			// Binding is one-shot.
			if (this.bound)
			{
				return;
			}
			if (this.HasExpression())
			{
				bool useUtc = context.GetOptions().UseUtcDates();
				// Parameter values come from the query options, looked up by parameter name. The
				// metadata is named after the parameter, and its length is the literal's text
				// length.
				if (this.IsParameter())
				{
					string parameterName = ((SqlValueExpression)this.valueExpression).GetParameterName();
					QueryParameter queryParameter = context.GetOptions().GetParameter(parameterName);
					LiteralValue literal = new LiteralValue(queryParameter.GetOriginalValue(), queryParameter.GetValueAsString(), queryParameter.GetDataType(), useUtc);
					this.value = literal;
					string str = literal.ToString();
					this.columnInfo = this.CreateColumnMeta(queryParameter.GetName(), queryParameter.GetDataType(), str.Length);
				}
				else
				{
					SqlValue sqlValue = this.valueExpression.Evaluate();
					// A null value is spelled <null>. Without a column alias the text becomes the
					// name: a literal 42 gives a column named 42 with length 2.
					string valueAsString = sqlValue.GetValueAsString("<null>");
					this.value = QueryNode.CreateValue(sqlValue, valueAsString, useUtc);
					name = this.GetColumnAlias();
					if (name == null || name.Length == 0)
					{
						name = valueAsString;
					}
					this.columnInfo = this.CreateColumnMeta(name, sqlValue.GetDataType(), valueAsString.Length);
				}
			}
			// Pseudo stays true once set. Otherwise it follows the IsPseudoColumn extra info of
			// any metadata present; for column nodes that is whatever AttachColumn stored, or
			// none.
			this.pseudo = (this.pseudo ? true : this.columnInfo != null && StringUtil.NamesEqual(this.columnInfo.GetExtraInfo("IsPseudoColumn"), "true"));
			this.bound = true;
		}

		public static IComparableValue CreateValue(SqlValue sqlValue, string text, bool useUtc)
		{
			// Maps by value type. Boolean and number keep a null original as null, NULL returns
			// the shared LiteralValue.NullValue, strings use their string form, and other types
			// pass the original through.
			SqlValueType valueType = sqlValue.GetValueType();
			int dataType = sqlValue.GetDataType();
			if (valueType == SqlValueType.BOOLEAN)
			{
				return new LiteralValue((sqlValue.GetOriginalValue() == null ? null : (object)sqlValue.GetValueAsBool(false)), text, dataType, false);
			}
			if (valueType != SqlValueType.DATETIME)
			{
				if (valueType == SqlValueType.NUMBER)
				{
					return new LiteralValue((sqlValue.GetOriginalValue() == null ? null : (object)sqlValue.GetValueAsNumber(0)), text, dataType, false);
				}
				if (valueType == SqlValueType.NULL)
				{
					return LiteralValue.NullValue;
				}
				if (valueType == SqlValueType.STRING)
				{
					return new LiteralValue(sqlValue.GetValueAsString(null), text, dataType, false);
				}
				return new LiteralValue(sqlValue.GetOriginalValue(), text, dataType, false);
			}
			// A DateTime original is wrapped in DateValue with useUtc false. Other originals go
			// through GetValueAsDate, and only that path passes useUtc on.
			object originalValue = sqlValue.GetOriginalValue();
			if (originalValue is DateTime)
			{
				originalValue = new DateValue((DateTime)originalValue);
				return new LiteralValue(originalValue, text, dataType, false);
			}
			return new LiteralValue((sqlValue.GetOriginalValue() == null ? null : (object)sqlValue.GetValueAsDate((DateValue)null)), text, dataType, useUtc);
		}

		public virtual IComparableValue ResolveValue(IRow row)
		{
			// A pseudo column that is not attached to a source returns the null value instead of
			// reading the row.
			if (this.IsPseudo() && this.sourceIndex < 0)
			{
				return LiteralValue.NullValue;
			}
			if (!this.HasExpression())
			{
				// Column nodes read the row at sourceIndex and keep that value. Expression nodes
				// return the value set by BindTo.
				if (this.sourceIndex < 0)
				{
					return LiteralValue.NullValue;
				}
				this.value = row.GetValueAt(this.sourceIndex);
			}
			return this.value;
		}

		public virtual IComparableValue GetRowValue(IRow row)
		{
			// Returns null, not the null value, when columnIndex is unset, the row is null, or the
			// row is too short; columnIndex 3 needs at least 4 values.
			if (this.columnIndex < 0 || row == null || row.Count <= this.columnIndex)
			{
				return null;
			}
			return row.GetValueAt(this.columnIndex);
		}

		public virtual int CompareValue(IComparableValue other, IQuerySettings settings)
		{
			// With missing values: a bound value against null gives 2147483647, both missing give
			// 0, and only the other present gives -2147483647.
			if (this.value != null)
			{
				if (other == null)
				{
					return 2147483647;
				}
				return this.value.CompareValue(other, settings);
			}
			if (other == null)
			{
				return 0;
			}
			return -2147483647;
		}

		public void SetSourceIndex(int index)
		{
			this.sourceIndex = index;
		}

		public int GetSourceIndex()
		{
			return this.sourceIndex;
		}

		public void SetColumnIndex(int index)
		{
			this.columnIndex = index;
		}

		public int GetColumnIndex()
		{
			return this.columnIndex;
		}

		public void SetResultIndex(int index)
		{
			// With a parent, the index goes to the parent and this node's own resultIndex keeps
			// its old value, which GetResultIndex still returns.
			if (this.GetParent() != null)
			{
				this.GetParent().SetResultIndex(index);
				return;
			}
			this.resultIndex = index;
		}

		public int GetResultIndex()
		{
			return this.resultIndex;
		}

		public bool IsEmpty()
		{
			// True when no value is bound.
			return (this.value != null ? this.value.IsEmpty() : true);
		}

		public int GetNewId()
		{
			if (this.value != null)
			{
				return this.value.GetNewId();
			}
			// Without a value, the code of the Null data type is returned.
			return DataValue.DataType.Null.GetCode();
		}

		public virtual int GetValueKind()
		{
			if (this.value != null)
			{
				return this.value.GetValueKind();
			}
			// -99 when no value is bound.
			return -99;
		}

		public virtual void Link(ChildNode oldNode, ChildNode newNode)
		{
		}

		public virtual ItemList<ChildNode> GetLinks()
		{
			return null;
		}

		public bool IsEquivalent(ICondition condition, IQueryContext context)
		{
			// Parameters match only other parameters, by name. Expression nodes are bound and then
			// compared by value. Column nodes need equal column names and table aliases, and
			// non-column conditions must share GetName2. Every case except the parameter one must
			// also pass ExpressionNode.AreEquivalent.
			if (condition is ColumnNode)
			{
				ColumnNode other = (ColumnNode)condition;
				if (this.IsParameter() || other.IsParameter())
				{
					if (!this.IsParameter() || !other.IsParameter())
					{
						return false;
					}
					SqlValueExpression sqlValueExpression = (SqlValueExpression)this.GetEvaluatedExpression();
					SqlValueExpression otherValueExpression = (SqlValueExpression)other.GetEvaluatedExpression();
					return StringUtil.NamesEqual(sqlValueExpression.GetParameterName(), otherValueExpression.GetParameterName());
				}
				if (this.HasExpression() != ((ICondition)other).HasExpression())
				{
					return false;
				}
				if (this.HasExpression())
				{
					this.BindTo(context);
					other.BindTo(context);
					return this.CompareValue(other, context.GetOptions()) == 0;
				}
				else if (!StringUtil.NamesEqual(this.GetColumnName(), other.GetColumnName()) || !StringUtil.NamesEqual(this.GetTable2().GetAlias(), other.GetTable2().GetAlias()))
				{
					return false;
				}
			}
			else if (!StringUtil.NamesEqual(this.GetName2(), condition.GetName2()))
			{
				return false;
			}
			return ExpressionNode.AreEquivalent(this, condition, context);
		}

		public void SetValue(IComparableValue value)
		{
		}

		public IComparableValue GetDefaultValue()
		{
			return null;
		}

		public string GetName2()
		{
			return this.GetColumnName();
		}

		public ICondition[] AsArray()
		{
			return new ICondition[] { this };
		}

		public virtual ColumnInfo GetColumnInfo(int ordinal, int dataType)
		{
			// Copies the stored metadata under a new ordinal; dataType is not used. columnInfo
			// must already have been set by BindTo or AttachColumn.
			return MetaInfo.CreateFrom(ordinal, this.columnInfo.GetTableName(), this.columnInfo.GetTableAlias(), this.columnInfo.GetColumnName(), this.columnInfo.GetColumnAlias(), this.columnInfo);
		}

		public void AttachColumn(int index, ColumnInfo info)
		{
			string tableName;
			// A * column takes the source column's alias as both its name and its alias.
			if (StringUtil.NamesEqual(this.GetColumnName(), "*"))
			{
				this.columnName = info.GetColumnAlias();
				this.columnAlias = info.GetColumnAlias();
			}
			this.sourceIndex = index;
			string str = this.GetAlias4();
			// Wildcard expressions, and tables whose alias starts with a fixed prefix, take name,
			// table name and alias from the source metadata. Other nodes keep their own table name
			// and alias.
			if (this is SelectPlanner.WildcardExpression || (StringUtil.IsBlank(str) ? false : str.StartsWith("mq1234567890")))
			{
				this.columnName = info.GetColumnName();
				tableName = info.GetTableName();
				str = info.GetTableAlias();
			}
			else
			{
				tableName = this.GetTable2().GetName();
				str = this.GetAlias4();
			}
			// The new metadata keeps the source ordinal, which GetColumnInfo can later replace.
			this.columnInfo = MetaInfo.CreateFrom(info.GetOrdinal(), tableName, str, this.GetName2(), this.GetColumnAlias(), info);
		}

		public bool IsPseudo()
		{
			return this.pseudo;
		}

		public void SetPseudo(bool pseudo)
		{
			this.pseudo = pseudo;
		}

		public int GetNodeIndex()
		{
			return this.nodeIndex;
		}

		protected void SetNodeIndex(int index)
		{
			this.nodeIndex = index;
		}

		public SelectPlanner.ColumnMap.ColumnEntry GetScope()
		{
			return this.scope;
		}

		public virtual bool IsFormulaColumn()
		{
			return false;
		}

		public abstract void CopyFrom(ColumnNode other);

		public abstract TextBuilder WriteSql(TextBuilder builder);

		protected abstract QueryNode CreateCopy();

		public abstract void Commit();
	}
}
