/*
 * Rewrites a parsed SQL statement as a SqlModifier visitor. Table references, and the table part
 * of plain and wildcard columns, lose their catalog and/or schema unless the matching keep flag is
 * set. Column definitions in DDL get their type, size and scale remapped through the
 * ChangeCaptureAccess given at construction. Each override adjusts its node and then either
 * returns it or hands it to the base visitor. RemoveQualifiers and ResolveTypeArguments do the
 * actual rewriting.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    // Provides query rewriting functionality to remove catalog and schema from query.
    internal class SqlNameNormalizer : SqlModifier
    {
        /// <summary>
        /// Supplies MapDataType for ResolveTypeArguments; the other type lookups use static
        /// ChangeCaptureAccess members.
        /// </summary>
        protected internal ChangeCaptureAccess TypeMapper;

        private bool keepCatalog;

        private bool keepSchema;

        public SqlNameNormalizer(ChangeCaptureAccess dataAccess, bool keepCatalogName, bool keepSchemaName)
        {
            this.TypeMapper = dataAccess;
            this.keepCatalog = keepCatalogName;
            this.keepSchema = keepSchemaName;
        }

        /// <summary>
        /// Wildcard and general columns are rebuilt around the stripped table. The rebuild keeps
        /// the column name, the value expression and, only when HasAlias is true, the alias. These
        /// columns are returned without a base visit; any other column goes to the base visitor.
        /// </summary>
        protected override SqlColumn Visit(SqlColumn column)
        {
            if (column is SqlWildcardColumn)
            {
                SqlWildcardColumn sqlGeneralColumn = (SqlWildcardColumn)column;
                return new SqlWildcardColumn(this.RemoveQualifiers(sqlGeneralColumn.GetTable()));
            }
            if (column is SqlGeneralColumn)
            {
                SqlGeneralColumn sqlGeneralColumn2 = (SqlGeneralColumn)column;
                if (sqlGeneralColumn2.HasAlias())
                {
                    return new SqlGeneralColumn(this.RemoveQualifiers(sqlGeneralColumn2.GetTable()), sqlGeneralColumn2.GetColumnName(),
                        sqlGeneralColumn2.GetAlias(), sqlGeneralColumn2.GetValueExpr());
                }
                return new SqlGeneralColumn(this.RemoveQualifiers(sqlGeneralColumn2.GetTable()), sqlGeneralColumn2.GetColumnName(),
                    sqlGeneralColumn2.GetValueExpr());
            }
            return base.Visit(column);
        }

        protected override SqlTable Visit(SqlTable table)
        {
            return base.Visit(this.RemoveQualifiers(table));
        }

        /// <summary>
        /// Scale-only types use ColumnSize as the scale and pass no precision, then store the
        /// mapped scale back into ColumnSize and clear Scale. Example: ColumnSize "7" gives width
        /// 7, precision -1 and scale 7. Other types pass ColumnSize as both width and precision:
        /// ColumnSize "10" with Scale "2" gives 10, 10 and 2, and the mapped parts fill DataType,
        /// ColumnSize and Scale.
        /// </summary>
        protected override SqlColumnDefinition Visit(SqlColumnDefinition definition)
        {
            if (!StringUtil.IsNullOrEmpty(definition.DataType))
            {
                int num = ChangeCaptureAccess.GetDataType(definition.DataType);
                bool b = ChangeCaptureAccess.IsUnicodeType(num);
                if (ChangeCaptureAccess.IsScaleOnlyType(num))
                {
                    string[] array = this.ResolveTypeArguments(definition.DataType, definition.ColumnSize, null, definition.ColumnSize, b);
                    definition.DataType = array[0];
                    definition.ColumnSize = array[2];
                    definition.Scale = "";
                }
                else
                {
                    string[] array2 = this.ResolveTypeArguments(definition.DataType, definition.ColumnSize, definition.ColumnSize, definition.Scale, b);
                    definition.DataType = array2[0];
                    definition.ColumnSize = array2[1];
                    definition.Scale = array2[2];
                }
            }
            return base.Visit(definition);
        }

        protected virtual string[] ResolveTypeArguments(string dataType, string widthText, string precisionText, string scaleText, bool isUnicode)
        {
            // -1 is the fallback handed to ParseInt for each of the three texts.
            int width = StringUtil.ParseInt(widthText, -1);
            int precision = StringUtil.ParseInt(precisionText, -1);
            int scale = StringUtil.ParseInt(scaleText, -1);
            return ChangeCaptureAccess.SplitTypeDefinition(this.TypeMapper.MapDataType(dataType, width, precision, scale, isUnicode), width, precision, scale);
        }

        /// <summary>
        /// Builds a new table only when a qualifier actually changed, compared case-insensitively.
        /// The new table copies the alias, joins, query, table-valued function, cross apply and
        /// pivot; otherwise the same instance comes back. Example: with keepCatalog false and
        /// keepSchema true, db.dbo.T becomes dbo.T.
        /// </summary>
        private SqlTable RemoveQualifiers(SqlTable table)
        {
            if (table != null)
            {
                string catalog = table.GetCatalog();
                string schema = table.GetSchema();
                if (!this.keepCatalog)
                {
                    catalog = null;
                }
                if (!this.keepSchema)
                {
                    schema = null;
                }
                if (!StringUtil.EqualsIgnoreCase(catalog, table.GetCatalog()) || !StringUtil.EqualsIgnoreCase(schema, table.GetSchema()))
                {
                    return SqlTable.CreateBuilder(catalog, schema, table.GetName()).SetAlias(table.GetAlias())
                        .SetJoin(table.GetJoin()).SetNestedJoin(table.GetNestedJoin()).SetQuery(table.GetQuery())
                        .SetTableValueFunction(table.GetTableValueFunction()).SetCrossApply(table.GetCrossApply())
                        .SetPivot(table.GetPivot()).Build();
                }

                return table;
            }
            return table;
        }
    }
}
