namespace OAuthClient
{
    using EvdeFen.Sql;
    using MelmeTro;

    // 087's MetadataTable: the base of the driver's system tables (sys_sqlinfo, sys_querystats, ...).
    internal abstract class VirtualTableBase
    {
        public readonly string TableName;
        // 087's columns, columnOffset, customColumns and columnIndex.
        protected internal ColumnInfo[] jbt;
        protected internal int jbu;
        protected internal ColumnGroup[] y;
        protected internal HeaderCollection jbv;

        // 087's MetadataTable(tableName)
        protected internal VirtualTableBase(string tableName)
        {
            this.TableName = tableName;
        }

        // 087's MetadataTable.FetchRows
        public abstract ItemList<MIRORELItem> GetData(IDataAccess access, SqlQueryStatement statement, QueryParameterCollection parameters);

        // 087's MetadataTable.GetColumnInfos
        public virtual ColumnInfo[] GetColumnInfos()
        {
            return this.jbt;
        }

        // 087's MetadataTable.Initialize: fills the custom column slots after the fixed ones, then indexes the columns by lower-cased name.
        public virtual void InitializeColumns()
        {
            for (int i = 0; i < this.y.Length; i++)
            {
                this.jbt[this.jbu + i] = this.y[i].CreateMetaInfo(this.jbu + i, this.TableName);
            }
            this.jbv = new HeaderCollection();
            for (int i = 0; i < this.jbt.Length; i++)
            {
                this.jbv.Put(this.jbt[i].GetColumnName().ToLower(), (object)i);
            }
        }

        // 087's MetadataTable.NumericColumn (a text column of the given size)
        protected internal ColumnInfo g(int ordinal, string name, int size)
        {
            return new MetaInfo(ordinal, "EvdeFen", "Connect", this.TableName, this.TableName, name, name, 0x10, 0, size, size, 0, false, false, false, true, true, false, false, null, null, null);
        }

        // 087's MetadataTable.FloatColumn (the time columns' type)
        protected internal ColumnInfo H(int ordinal, string name)
        {
            return new MetaInfo(ordinal, "EvdeFen", "Connect", this.TableName, this.TableName, name, name, 6, 0, 8, 0, 7, false, false, false, true, true, false, false, null, null, null);
        }

        // 087's MetadataTable.BoolColumn
        protected internal ColumnInfo P(int ordinal, string name)
        {
            return new MetaInfo(ordinal, "EvdeFen", "Connect", this.TableName, this.TableName, name, name, 3, 0, 1, 1, 0, false, false, false, true, true, false, false, null, null, null);
        }

        // 087's MetadataTable.BigIntColumn
        protected internal ColumnInfo c(int ordinal, string name)
        {
            return new MetaInfo(ordinal, "EvdeFen", "Connect", this.TableName, this.TableName, name, name, 0xC, 0, 8, 0x13, 0, false, false, false, true, true, false, false, null, null, null);
        }

        // 087's MetadataTable.GetFilterValue: the value the criteria give the column (or its selected alias), null if none.
        protected internal string t(SqlQueryStatement statement, string column, QueryParameterCollection parameters)
        {
            string columnName = column;
            string alias = column;
            foreach (SqlColumn selected in statement.GetColumns())
            {
                if (StringHelper.i(column, selected.GetAlias()) || StringHelper.i(column, selected.GetColumnName()))
                {
                    columnName = selected.GetColumnName();
                    alias = selected.GetAlias();
                    break;
                }
            }
            string value = this.FilterValue(statement, columnName, parameters);
            if (value == null && !StringHelper.i(columnName, alias))
            {
                return this.FilterValue(statement, alias, parameters);
            }
            return value;
        }

        // 087's MetadataTable.EvaluateCriteria (without a pattern)
        private string FilterValue(SqlQueryStatement statement, string column, QueryParameterCollection parameters)
        {
            SqlExpression expression = ProviderUtilities.FindComparisonValue(statement.GetCriteria(), column, false);
            if (expression == null)
            {
                return null;
            }
            if (expression is SqlValueExpression && ((SqlValueExpression)expression).IsParameter())
            {
                QueryParameter parameter = ProviderUtilities.FindParameterFor(parameters, (SqlValueExpression)expression);
                if (parameter == null)
                {
                    throw new MIRORELException("", "Parameter " + ((SqlValueExpression)expression).GetParameterName() + " was not found in the parameter collection.");
                }
                return parameter.GetValueAsString();
            }
            SqlValue value = expression.Evaluate();
            if (value.GetValueType() == SqlValueType.NULL)
            {
                return null;
            }
            return value.GetValueAsString((string)null);
        }
    }

    // 087's ColumnDescriptor: a configured extra column of a system table (a text column of 255).
    internal sealed class ColumnGroup
    {
        public readonly string ColumnName;

        public ColumnGroup(string columnName)
        {
            this.ColumnName = columnName;
        }

        // 087's ColumnDescriptor.CreateMetaInfo
        public ColumnInfo CreateMetaInfo(int index, string tableName)
        {
            return new MetaInfo(index, "EvdeFen", "Connect", tableName, tableName, this.ColumnName, this.ColumnName, 16, 0, 255, 0, 0, false, false, false, true, false, false, false, null, null, null);
        }
    }
}
