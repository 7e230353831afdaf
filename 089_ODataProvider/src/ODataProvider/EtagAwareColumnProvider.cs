/*
 * Supplies the columns to read for a statement and adds a general "etag" column whenever the
 * statement's criteria refer to a column named etag. CollectColumns extends the base class's list.
 * GetColumnCollection starts instead from only the key columns of the statement's table, as
 * reported by the metadata. Both rely on HasEtagCriteria, which walks the criteria tree
 * recursively.
 */
namespace ODataProvider
{
	internal class EtagAwareColumnProvider : BaseColumnProvider, IMetadataProvider
	{
		public override EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> CollectColumns(EvdeFen.Sql.IDataMetadata metadata, StatementBase statement)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = base.CollectColumns(metadata, statement);
			if (HasEtagCriteria(statement.GetParser().GetStatement().GetCriteria()))
			{
				sqlCollection.Add(new EvdeFen.Sql.SqlGeneralColumn("etag", "etag"));
			}
			return sqlCollection;
		}

		protected internal virtual bool HasEtagCriteria(EvdeFen.Sql.SqlConditionNode node)
		{
			// For a leaf criterion, only the left operand is inspected, and only when it is a
			// general column. Null or other node types return false.
			if (node is EvdeFen.Sql.SqlCriteria)
			{
				EvdeFen.Sql.SqlCriteria sqlCriteria = (EvdeFen.Sql.SqlCriteria)node;
				if (sqlCriteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn && StringUtil.TL(((EvdeFen.Sql.SqlGeneralColumn)sqlCriteria.GetLeft()).GetColumnName(), "etag"))
				{
					return true;
				}
			}
			else if (node is EvdeFen.Sql.SqlCondition)
			{
				EvdeFen.Sql.SqlCondition sqlCondition = (EvdeFen.Sql.SqlCondition)node;
				// Both subtrees are searched before the results are combined, so an etag reference
				// on either side of an AND/OR node counts.
				bool leftHasEtag = HasEtagCriteria(sqlCondition.GetLeft());
				bool flag = HasEtagCriteria(sqlCondition.GetRight());
				if (leftHasEtag || flag)
				{
					return true;
				}
			}
			return false;
		}

		public EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetColumnCollection(EvdeFen.Sql.IDataMetadata metadata, StatementBase statement)
		{
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			EvdeFen.Sql.SqlTable table = statement.GetParser().GetStatement().GetTable();
			foreach (EvdeFen.Sql.ColumnInfo columnMetadatum in metadata.GetColumnMetadata(table.GetCatalog(), table.GetSchema(), table.GetName()))
			{
				string columnName = columnMetadatum.GetColumnName();
				if (columnMetadatum.GetIsKey())
				{
					sqlCollection.Add(new EvdeFen.Sql.SqlGeneralColumn(columnName, columnName));
				}
			}
			if (HasEtagCriteria(statement.GetParser().GetStatement().GetCriteria()))
			{
				sqlCollection.Add(new EvdeFen.Sql.SqlGeneralColumn("etag", "etag"));
			}
			return sqlCollection;
		}
	}
}
