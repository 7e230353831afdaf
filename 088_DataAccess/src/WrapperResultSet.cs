/*
 * Wraps another result set and exposes the statement's columns over it. Plain columns are bound by
 * name to a position in the inner result, while formula and constant columns that can be computed
 * locally are evaluated per row against the inner set. Prepare must run before use: it sets up the
 * formula context, registers this object as the context's ordinal source, builds column metadata
 * and formulas, then binds columns, in that order because binding reads the formulas. Navigation
 * clears the context's row state, delegates to the inner set and tracks the ordinal.
 */
using System;
using EvdeFen.Sql;
using System.Text;

namespace DataAccess {
    internal sealed class WrapperResultSet : PagedResultSetBase, IOrdinalSource, IByteReader {
        private SqlStatement statement;
        private SqlTable table;
        private SqlCollection<SqlColumn> sqlColumns;
        /// <summary>
        /// One entry per statement column: the inner column position, or -1 for a column computed
        /// by its formula.
        /// </summary>
        private ColumnBinding[] bindings;
        /// <summary>
        /// Parallel to columns; a non-null entry means the column is evaluated locally instead of
        /// read from the inner set.
        /// </summary>
        private EvdeFen.Sql.IFormula[] formulas;
        private FormulaContext2 formulaContext;
        private FilterSpec formulaBuilder;
        private ColumnResolver columnResolver;
        /// <summary>
        /// When true, general columns are bound by alias instead of column name.
        /// </summary>
        private bool useAlias;
        /// <summary>
        /// Position reported to the formula context through GetOrdinal; -1 before the first row.
        /// </summary>
        private int ordinal;

        public WrapperResultSet(IConnectionHost b, SqlStatement d, EvdeFen.Sql.IResultSet e) : base(b, e) {
            this.statement = d;
            if (this.statement != null) {
                this.table = this.statement.GetTable();
                this.sqlColumns = this.statement.GetColumns();
            }
            this.useAlias = false;
            this.ordinal = -1;
        }

        public void SetFormulaBuilder(FilterSpec b) {
            this.formulaBuilder = b;
        }

        public void SetColumnResolver(ColumnResolver b) {
            this.columnResolver = b;
        }

        public void SetRowState(FormulaContext2 b) {
            this.formulaContext = b;
        }

        public void SetUseAlias(bool b) {
            this.useAlias = b;
        }

        /// <summary>
        /// Without an existing context, one is built from the inner set's metadata. CreateColumn
        /// and BuildBindings use columnResolver, so SetColumnResolver has to come first whenever a
        /// column is resolved through it.
        /// </summary>
        public void Prepare() {
            if (this.formulaContext == null) {
                this.formulaContext = new FormulaContext2(this.owner, this.statement, this._innerRS.GetMetadata());
            }
            this.formulaContext.SetCursor((IOrdinalSource) this);
            if (this.formulaBuilder == null) {
                this.formulaBuilder = new FilterSpec();
            }
            this.BuildColumns(this.sqlColumns);
            this.BuildBindings();
        }

        public int GetOrdinal() {
            return this.ordinal;
        }

        /// <summary>
        /// Mirrors Next, lowering the ordinal only when the inner set moved back.
        /// </summary>
        public override bool Previous() {
            if (this.disposed) {
                return false;
            }
            try {
                this.formulaContext.ClearRowState();
                if (this._innerRS.Previous())
                {
                    this.ordinal--;
                    return true;
                }
                return false;
            }
            catch (Exception d) {
                throw new ProviderException("WrapperResultSet", ExceptionMessages.J(d), d);
            }
        }

        /// <summary>
        /// The row state is cleared before the move whether or not it succeeds, and the ordinal
        /// moves only when the inner set moved. Calls after disposal return false, and inner
        /// failures are rethrown as ProviderException.
        /// </summary>
        public override bool Next() {
            if (this.disposed)
            {
                return false;
            }
            try
            {
                this.formulaContext.ClearRowState();
                if (this._innerRS.Next())
                {
                    this.ordinal++;
                    return true;
                }
                return false;
            }
            catch (Exception d) {
                throw new ProviderException("WrapperResultSet", ExceptionMessages.J(d), d);
            }
        }

        /// <summary>
        /// The ordinal is set to the requested index as given, matching the inner set's own
        /// numbering.
        /// </summary>
        public override bool Absolute(int b) {
            if (this.disposed) {
                return false;
            }
            try
            {
                this.formulaContext.ClearRowState();
                if (this._innerRS.Absolute(b))
                {
                    this.ordinal = b;
                    return true;
                }
                return false;
            }
            catch (Exception e) {
                throw new ProviderException("WrapperResultSet", ExceptionMessages.J(e), e);
            }
        }

        /// <summary>
        /// Metadata, bindings and the formula context are dropped and the ordinal reset, only while
        /// not yet disposed, before the base close.
        /// </summary>
        public override void Close() {
            if (!this.disposed) {
                this.table = null;
                this.sqlColumns = null;
                this.columns = null;
                this.converters = null;
                this.bindings = null;
                this.formulaContext.ClearRowState();
                this.formulaContext = null;
                this.ordinal = -1;
                base.Close();
            }
        }

        public override object GetValue(int b) {
            return this.ReadValue(b, -99, -1);
        }

        public override object GetValue(int b, int d) {
            return this.ReadValue(b, d, -1);
        }

        /// <summary>
        /// True only for a column bound to an inner position whose inner set is an IByteReader
        /// reporting it readable; computed columns give false.
        /// </summary>
        public bool CanRead(int b, int d)
        {
            if (bindings != null && bindings[b].Index > -1) {
                if (_innerRS is IByteReader && ((IByteReader) _innerRS).CanRead(bindings[b].Index, d)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Expects CanRead to have returned true for the same column, since the binding index is
        /// passed straight to the inner reader without checks.
        /// </summary>
        public bool ReadBytes(int b, out byte[] d, out int e, out int g, out Encoding h) {
            return ((IByteReader) _innerRS).ReadBytes(bindings[b].Index, out d, out e, out g, out h);
        }

        /// <summary>
        /// A formula whose function is server-side is not kept, so that column gets resolved
        /// metadata and is later bound to the inner result like a plain column. A constant column
        /// is computed locally only when the builder yields a formula. Any column still without
        /// metadata goes through CreateColumn, which may store null.
        /// </summary>
        private void BuildColumns(SqlCollection<SqlColumn> b) {
            int d = b == null ? 0 : b.Size();
            this.columns = new ColumnInfo[d];
            this.formulas = new EvdeFen.Sql.IFormula[d];
            for (int e = 0; e < d; e++) {
                SqlColumn g = b.Get(e);
                SqlTable h = g.GetTable();
                ColumnInfo j = null;
                String k = h == null ? null : h.GetAlias();
                if (g is SqlFormulaColumn) {
                    EvdeFen.Sql.IFormula m = this.formulaBuilder.Build(g);
                    EvdeFen.Sql.IFunction p = null;
                    if (m is FormulaBase2) {
                        p = ((FormulaBase2) m).GetFunction(this.formulaContext);
                    }
                    if (p == null || !p.IsServerSideFunction()) {
                        j = CreateFormulaColumn(e, k, g, m);
                        this.formulas[e] = m;
                    }
                }
                else if (g is SqlConstantColumn) {
                    this.formulas[e] = this.formulaBuilder.Build(g);
                    if (this.formulas[e] != null) {
                        j = this.CreateFormulaColumn(e, k, g, this.formulas[e]);
                    }
                }
                if (j == null) {
                    j = this.CreateColumn(e, k, g);
                }
                this.columns[e] = j;
            }
        }

        /// <summary>
        /// Bound columns are read from the inner set at their bound position. With -99, the
        /// wrapper's own column type is requested, or the single-argument GetValue is used when
        /// this column has no metadata.
        /// </summary>
        private object ReadValue(int b, int d, int e) {
            if (_innerRS == null) {
                return null;
            }
            int g = bindings[b].Index;
            object h;
            if (g > -1)
            {
                try
                {
                    if (d == -99)
                    {
                        ColumnInfo curMetadata = this.columns[b];
                        if (curMetadata != null) {
                            h = _innerRS.GetValue(g, curMetadata.GetDataType());
                        }
                        else {
                            h = _innerRS.GetValue(g);
                        }
                    }
                    else {
                        h = _innerRS.GetValue(g, d);
                    }
                }
                catch (Exception readError) {
                    throw new ProviderException("WrapperResultSet", ExceptionMessages.J(readError), readError);
                }
            }
            else
            {
                // A computed column is evaluated against the inner set's current row. Requests
                // with -99 or with the formula's own result type return the value as evaluated;
                // other types go through the context's client converter with scale e.
                EvdeFen.Sql.IFormula iFormula = formulas[b];
                try {
                    h = iFormula.Evaluate(formulaContext, _innerRS);
                }
                catch (Exception evalError) {
                    if (logger != null) {
                        logger.Log(0, LogEntry2.SqlResultSet, evalError);
                    }
                    throw new ProviderException("WrapperResultSet", ExceptionMessages.J(evalError), evalError);
                }
                if (d == -99) {
                    return h;
                }
                ResultDataType formulaResult;
                try {
                    formulaResult = iFormula.GetResultDataType(formulaContext);
                }
                catch (Exception typeError) {
                    if (logger != null) {
                        logger.Log(0, LogEntry2.SqlResultSet, typeError);
                    }
                    throw new ProviderException("WrapperResultSet", ExceptionMessages.J(typeError), typeError);
                }
                if (d == formulaResult.DataType) {
                    return h;
                }

                try {
                    return this.formulaContext.GetClientConverter().GetValueAsObject(h, d, e, null);
                }
                catch (Exception convertError) {
                    if (this.IsColumnIgnored(d)) {
                        if (logger != null) {
                            logger.Log(0, LogEntry2.SqlResultSet, convertError);
                        }
                        return null;
                    }
                    if (this.hideCustomerData) {
                        TextBuffer j = new TextBuffer();
                        j.Append("Error obtaining value for column '" + iFormula.GetFunction(this.formulaContext).GetName() + "'. ");
                        j.Append("Failed to convert  to datatype: '" + TypeNames.f(d) + "'. The original datatype of the column is: '" + TypeNames.f(formulaResult.DataType) + "'.");
                        throw new ProviderException("", j.ToString());
                    }
                    throw;
                }
            }
            return h;
        }

        /// <summary>
        /// Each inner column's lowercased alias, or its name when it has no alias, is first mapped
        /// to its position. In a join the key is prefixed by its table alias, or by the statement
        /// table's alias when it has none, and the first occurrence of a key wins. For a join with
        /// inner column ID of table C at position 2 the key is c.id, so a statement column ID on
        /// table C binds to 2.
        /// </summary>
        private void BuildBindings() {
            bool isJoinQuery = this.statement != null && this.statement.IsJoinQuery();
            ColumnIndex positions = null;
            SqlTable defaultTable = this.table;
            if (this._innerRS != null) {
                try {
                    ColumnInfo[] metaData = this._innerRS.GetMetadata();
                    if (metaData != null && metaData.Length != 0) {
                        positions = new ColumnIndex();
                        int position = 0;
                        foreach (ColumnInfo columnInfo in metaData) {
                            string key = columnInfo.GetColumnAlias() != null ? columnInfo.GetColumnAlias().ToLower() : columnInfo.GetColumnName().ToLower();
                            if (isJoinQuery) {
                                string tableAlias = columnInfo.GetTableAlias();
                                if (StringUtil.IsNullOrEmpty(tableAlias)) {
                                    SqlTable sqlTable = this.table;
                                    tableAlias = sqlTable != null ? sqlTable.GetAlias() : null;
                                }
                                string qualifiedKey;
                                if (StringUtil.IsNullOrEmpty(tableAlias)) {
                                    qualifiedKey = key;
                                }
                                else {
                                    qualifiedKey = tableAlias.ToLower() + "." + key;
                                }
                                if (!positions.ContainsKey(qualifiedKey)) {
                                    positions.Y(qualifiedKey, position);
                                }
                            }
                            else if (!positions.ContainsKey(key)) {
                                positions.Y(key, position);
                            }
                            position++;
                        }
                    }
                }
                catch (Exception cause) {
                    throw new ProviderException("WrapperResultSet", ExceptionMessages.J(cause), cause);
                }
            }
            int count = (this.sqlColumns == null) ? 0 : this.sqlColumns.Size();
            this.bindings = new ColumnBinding[count];
            for (int index = 0; index < count; index++) {
                SqlColumn sqlColumn = this.sqlColumns.Get(index);
                String columnName = sqlColumn.GetColumnName();
                // Locally computed columns get index -1, so ReadValue evaluates their formula
                // instead of reading an inner column.
                if (this.formulas[index] != null) {
                    this.bindings[index] = new ColumnBinding(-1, columnName);
                }
                else {
                    object value = null;
                    if (positions != null) {
                        // General columns match by alias or by name, depending on useAlias.
                        // Formula columns that reach here, which BuildColumns left without a
                        // formula, match by alias. Other columns use their alias or the resolver's
                        // column alias. In a join each name is qualified by its table's alias, as
                        // the keys above were.
                        if (sqlColumn is SqlGeneralColumn) {
                            string name = this.useAlias ? sqlColumn.GetAlias() : sqlColumn.GetColumnName();
                            if (isJoinQuery) {
                                SqlTable columnTable = sqlColumn.GetTable();
                                if (columnTable == null) {
                                    columnTable = defaultTable;
                                }
                                if (columnTable != null) {
                                    string alias = columnTable.GetAlias();
                                    if (!StringUtil.IsNullOrEmpty(alias)) {
                                        name = alias.ToLower() + "." + name;
                                    }
                                }
                            }
                            if (name != null) {
                                value = positions.T(name.ToLower());
                            }
                        }
                        else if (sqlColumn is SqlFormulaColumn) {
                            string formulaAlias = sqlColumn.GetAlias();
                            if (isJoinQuery && defaultTable != null) {
                                string tableAlias = defaultTable.GetAlias();
                                if (!StringUtil.IsNullOrEmpty(tableAlias)) {
                                    formulaAlias = tableAlias.ToLower() + "." + formulaAlias;
                                }
                            }
                            value = positions.T(formulaAlias.ToLower());
                        }
                        else {
                            SqlTable columnTable = sqlColumn.GetTable();
                            if (columnTable == null) {
                                columnTable = defaultTable;
                            }
                            string columnAlias = sqlColumn.GetAlias();
                            if (columnAlias == null) {
                                columnAlias = this.columnResolver.Resolve(columnTable, sqlColumn).GetColumnAlias();
                            }
                            if (isJoinQuery) {
                                string tableAlias = columnTable.GetAlias();
                                if (!StringUtil.IsNullOrEmpty(tableAlias)) {
                                    columnAlias = tableAlias.ToLower() + "." + columnAlias;
                                }
                            }
                            value = positions.T(columnAlias.ToLower());
                        }
                    }
                    // A name not found in the inner metadata leaves -1, and so does an inner set
                    // without metadata.
                    int innerIndex = -1;
                    if (value != null) {
                        innerIndex = (int)value;
                    }
                    this.bindings[index] = new ColumnBinding(innerIndex, columnName);
                }
            }
        }

        /// <summary>
        /// The formula's result type gives the data type, size, precision and scale, and the column
        /// alias serves as both name and alias.
        /// </summary>
        private ColumnInfo CreateFormulaColumn(int b, String d, SqlColumn e, EvdeFen.Sql.IFormula g) {
            ResultDataType h = g.GetResultDataType(this.formulaContext);
            return new MetaInfo(b, "", "", null, null, e.GetAlias(), e.GetAlias(), h.DataType, 0, h.ColumnSize, h.Precision, h.Scale, false, false, false, true, true, false, false, null, null, null);
        }

        /// <summary>
        /// The column is resolved first without a table, then against the statement's table. A
        /// general column keeps its column name and other columns use their alias; when both name
        /// and alias are missing, they come from the resolved info. For a join, the positions that
        /// take nullability, key and auto-increment in the other call receive true, false and
        /// false. An unresolved column returns null.
        /// </summary>
        private ColumnInfo CreateColumn(int b, String d, SqlColumn e) {
            ColumnInfo g = this.columnResolver.Resolve(null, e);
            if (g == null) {
                g = this.columnResolver.Resolve(this.table, e);
            }
            String h = e is SqlGeneralColumn ? e.GetColumnName() : e.GetAlias();
            String j = e.GetAlias();
            if (h == null && j == null && g != null) {
                h = g.GetColumnName();
                j = g.GetColumnAlias();
            }
            if (g != null) {
                if (this.statement.IsJoinQuery()) {
                    return new MetaInfo(b, g.GetCatalogName(), g.GetSchemaName(), g.GetTableName(), d, h, j, g.GetDataType(), g.GetBinaryDataType(), g.GetColumnSize(), g.GetPrecision(), g.GetScale(), g.GetIsDbGenerated(), g.GetIsOwnedByDB(), g.GetIsHidden(), true, g.GetIsReadonly(), false, false, g.GetDescription(), g.GetReference(), InfoUtilities.CloneExtraInfo(g));
                }
                return new MetaInfo(b, g.GetCatalogName(), g.GetSchemaName(), g.GetTableName(), d, h, j, g.GetDataType(), g.GetBinaryDataType(), g.GetColumnSize(), g.GetPrecision(), g.GetScale(), g.GetIsDbGenerated(), g.GetIsOwnedByDB(), g.GetIsHidden(), g.GetIsNullable(), g.GetIsReadonly(), g.GetIsKey(), g.GetIsAutoIncrement(), g.GetDescription(), g.GetReference(), InfoUtilities.CloneExtraInfo(g));
            }
            return null;
        }

        /// <summary>
        /// Index -1 means the column has no inner position.
        /// </summary>
        private sealed class ColumnBinding {
            public readonly int Index;
            public readonly String Name;

            public ColumnBinding(int b, String d) {
                this.Index = b;
                this.Name = d;
            }
        }
    }
}
