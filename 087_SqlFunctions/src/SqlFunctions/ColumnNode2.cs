/*
 * Column node for a plain table column. It is built either from a SqlColumn or from another node,
 * and it renders itself as bracketed SQL. Both public paths funnel into the protected constructor,
 * which hands every value to QueryNode. CreateCopy supplies the fresh object that
 * QueryNode.CloneWith then fills with value and indexes. CopyFrom merges a second reference to the
 * same column into this node.
 */
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class ColumnNode2 : QueryNode
	{
		public ColumnNode2(SqlColumn column, ICondition parent, SqlTable table) : this(column, column.GetValueExpr(), column.GetColumnName(), table, column.GetAlias(), null, parent)
		{
			// Pseudo status comes only from column metadata whose IsPseudoColumn extra info equals
			// "true". Missing metadata or missing info leaves the flag false.
			SqlColumnMeta metadata = column.GetMetadata();
			if (metadata != null)
			{
				ColumnInfo info = metadata.GetInfo();
				if (info != null)
				{
					this.SetPseudo(StringUtil.NamesEqual(info.GetExtraInfo("IsPseudoColumn"), "true"));
				}
			}
		}

		protected ColumnNode2(ColumnNode other) : this(other.GetOriginalExpression(), other.GetEvaluatedExpression(), other.GetColumnName(), other.GetTable2(), ((ICondition)other).GetColumnAlias(), other.GetAlias4(), ((ICondition)other).GetParent())
		{
			// SetResultIndex forwards to the parent when there is one, so the copy's own result
			// index is only set for a parentless node.
			this.SetColumnIndex(((ICondition)other).GetColumnIndex());
			this.SetResultIndex(((ICondition)other).GetResultIndex());
			this.SetPseudo(other.IsPseudo());
		}

		protected ColumnNode2(SqlExpression originalExpression, SqlExpression valueExpression, string columnName, SqlTable table, string columnAlias, string tableAlias, ICondition parent) : base(originalExpression, valueExpression, columnName, table, columnAlias, tableAlias, parent)
		{
		}

		protected override QueryNode CreateCopy()
		{
			return new ColumnNode2(this);
		}

		public override void CopyFrom(ColumnNode other)
		{
			// Aggregate references are left untouched. A node with the same node index is rejected
			// as an ambiguous column. Otherwise this node takes over the other's index, name and
			// table.
			if (other.IsAggregate())
			{
				return;
			}
			if (this.GetNodeIndex() == other.GetNodeIndex())
			{
				SelectPlanner.ThrowAmbiguousColumn(this.GetColumnName(), this.GetTable2());
			}
			this.SetNodeIndex(other.GetNodeIndex());
			this.SetColumnName(other.GetColumnName());
			this.SetTable(other.GetTable2());
		}

		public static TextBuilder AppendBracketed(TextBuilder builder, string name)
		{
			name = QuoteHelper.Escape(name, "[", "]");
			builder.Append("[").Append(name).Append("]");
			return builder;
		}

		public override void Commit()
		{
		}

		public override string ToString()
		{
			return "<" + this.GetColumnName() + ":" + this.GetTable2() + ":" + this.GetAlias4() + ">";
		}

		public override TextBuilder WriteSql(TextBuilder builder)
		{
			// A blank table alias drops the qualifier: alias t and column id give [t].[id], and no
			// alias gives [id].
			if (!StringUtil.IsBlank(this.GetAlias4()))
			{
				builder = ColumnNode2.AppendBracketed(builder, this.GetAlias4()).Append(".");
			}
			return ColumnNode2.AppendBracketed(builder, this.GetColumnName());
		}
	}
}
