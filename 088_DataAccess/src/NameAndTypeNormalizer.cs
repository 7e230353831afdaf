namespace DataAccess {
    /// <summary>Removes unsupported or not required catalog or schema name.</summary>
    internal class NameAndTypeNormalizer : EvdeFen.Sql.SqlModifier {
        /// <summary>Object that contains the server configurations.</summary>
        protected internal RealDbDataAccess typeMapper;

        /// <summary>
        /// When false, catalog names are dropped from every table reference the visitor sees.
        /// </summary>
        private bool includeCatalog;

        private bool includeSchema;

        /// <summary>To initialize the class.</summary>
        /// <param name="config">Object that contains the server configurations.</param>
        /// <param name="includeCatalog">Whether catalog names are kept.</param>
        /// <param name="includeSchema">Whether schema names are kept.</param>
        public NameAndTypeNormalizer(RealDbDataAccess config, bool includeCatalog, bool includeSchema) {
            typeMapper = config;
            this.includeCatalog = includeCatalog;
            this.includeSchema = includeSchema;
        }

        /// <summary>Removes catalog and schema name from column.</summary>
        /// <param name="column">The specified column object.</param>
        /// <returns>Object with catalog and schema names if removed.</returns>
        protected override EvdeFen.Sql.SqlColumn Visit(EvdeFen.Sql.SqlColumn column) {
            // Wildcards like t.* keep only the table name parts that are allowed to remain.
            if (column is EvdeFen.Sql.SqlWildcardColumn) {
                EvdeFen.Sql.SqlGeneralColumn wildcard = (EvdeFen.Sql.SqlWildcardColumn)column;
                return new EvdeFen.Sql.SqlWildcardColumn(StripCatalogAndSchema(wildcard.GetTable()));
            }
            if (column is EvdeFen.Sql.SqlGeneralColumn) {
                EvdeFen.Sql.SqlGeneralColumn general = (EvdeFen.Sql.SqlGeneralColumn)column;
                // The alias is passed on only when present, using the matching constructor.
                if (general.HasAlias()) {
                    return new EvdeFen.Sql.SqlGeneralColumn(StripCatalogAndSchema(general.GetTable()), general.GetColumnName(), general.GetAlias(), general.GetValueExpr());
                }
                return new EvdeFen.Sql.SqlGeneralColumn(StripCatalogAndSchema(general.GetTable()), general.GetColumnName(), general.GetValueExpr());
            }
            return base.Visit(column);
        }

        /// <summary>Removes catalog and schema name from table.</summary>
        /// <param name="table">The specified table object.</param>
        /// <returns>Object with catalog and schema name if removed.</returns>
        protected override EvdeFen.Sql.SqlTable Visit(EvdeFen.Sql.SqlTable table) {
            // The table is stripped before the base visitor sees it, so nested parts are visited
            // on the new object.
            return base.Visit(StripCatalogAndSchema(table));
        }

        /// <summary>Modifies the statement for column definition.</summary>
        /// <param name="definition">The specified column definition object.</param>
        /// <returns>Object containing column definition.</returns>
        protected override EvdeFen.Sql.SqlColumnDefinition Visit(EvdeFen.Sql.SqlColumnDefinition definition) {
            if (!StringUtil.IsNullOrEmpty(definition.DataType)) {
                int typeCode = RealDbDataAccess.MapTypeNameToCodeStatic(definition.DataType);
                bool unsigned = RealDbDataAccess.IsUnsignedType(typeCode);
                // Date types take column size as scale and the third result as their size,
                // clearing any scale.
                if (RealDbDataAccess.IsDateTypeCode(typeCode)) {
                    string[] sizes = ResolveTypeSizes(definition.DataType, definition.ColumnSize, null, definition.ColumnSize, unsigned);
                    definition.DataType = sizes[0];
                    definition.ColumnSize = sizes[2];
                    definition.Scale = "";
                } else {
                    string[] sizes = ResolveTypeSizes(definition.DataType, definition.ColumnSize, definition.ColumnSize, definition.Scale, unsigned);
                    definition.DataType = sizes[0];
                    definition.ColumnSize = sizes[1];
                    definition.Scale = sizes[2];
                }
            }
            return base.Visit(definition);
        }

        /// <summary>Modifies typeName, columnSize and scale.</summary>
        /// <param name="typeName">The specified typename to modify.</param>
        /// <param name="columnSize">The specified column size to modify.</param>
        /// <param name="len">The incoming column size to check.</param>
        /// <param name="dec">The incomingscale to check.</param>
        /// <param name="suffix">Whether or not suffix on the string.</param>
        /// <returns>String array containing the modified values.</returns>
        protected virtual string[] ResolveTypeSizes(string typeName, string columnSize, string len, string dec, bool suffix) {
            // Missing or unparsable values become -1 before type lookup.
            int size = StringUtil.Kh(columnSize, -1);
            int length = StringUtil.Kh(len, -1);
            int scale = StringUtil.Kh(dec, -1);
            return RealDbDataAccess.GetTypeArguments(typeMapper.FindDataType(typeName, size, length, scale, suffix), size, length, scale);
        }

        /// <summary>Removes the catalog and schema names depending on the connection.</summary>
        /// <param name="table">The specified table to work on.</param>
        /// <returns>Object from the modified values of catalog and schema.</returns>
        private EvdeFen.Sql.SqlTable StripCatalogAndSchema(EvdeFen.Sql.SqlTable table) {
            if (table != null) {
                string catalog = table.GetCatalog();
                string schema = table.GetSchema();
                if (!includeCatalog) {
                    catalog = null;
                }
                if (!this.includeSchema) {
                    schema = null;
                }
                // A new table is built only when something was actually removed, so unchanged
                // tables keep their identity.
                if (!StringUtil.Iq(catalog, table.GetCatalog()) || !StringUtil.Iq(schema, table.GetSchema())) {
                    return new EvdeFen.Sql.SqlTable(catalog, schema, table.GetName(), table.GetAlias(), table.GetJoin(), table.GetNestedJoin(), table.GetQuery(), table.GetTableValueFunction(), table.GetCrossApply(), table.GetPivot());
                }
                return table;
            }
            return table;
        }
    }
}
