// TableFunctionBase, the row source over a result set that CrossApplyTableFunction derives from, whose twin is 087's
// ResultSetSource, on 089's twin of 087's ExpressionGroup, CompositeTerm (as RowValueTerm is 087's RowValue): bound, it reads
// its parameters and its columns once; each row asked of it opens the result set when none is open and gives its next row,
// and past the last one a row of nulls of the same width, closing the result set so that the next call opens it anew.
// 087's Accept/Resolve/GetNodes/Refresh are CompositeTerm's Bind/FindRow/GetArray/Detach at the same places of the list node;
// BeginOpen/ReadColumnInfos/CreateColumn/GetChildRowSource are what CrossApplyTableFunction overrides and calls as
// ReadParameters/GetColumnInfo/CreateValue/GetArgumentValues; its GetChildCount/GetChild are 087's CM/hx there, the list's
// count and item (Ux/GetRowAt).
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class TableFunctionBase : CompositeTerm {
        private IRecordList emptyRow;
        private IResultSet resultSet;
        private ColumnInfo[] columnInfos;
        private IQueryContext context;

        protected TableFunctionBase(string name, IRowNode parent) : base(name, parent) {
        }

        protected abstract void ReadParameters(IQueryContext context);

        protected abstract IResultSet OpenResultSet(IRowCollection row);

        protected abstract ColumnInfo[] GetColumnInfo();

        protected abstract IRowValue CreateValue(IResultSet resultSet, int index);

        protected int GetChildCount() { return Ux(); }

        protected IRowValue GetChild(int index) { return GetRowAt(index); }

        protected IRecordList GetArgumentValues(IRowCollection row) {
            return (IRecordList)base.FindRow(row);
        }

        private void CloseResultSet() {
            if (resultSet != null) {
                resultSet.Close();
            }
            resultSet = null;
        }

        public override void Bind(IQueryContext context) {
            this.context = context;
            base.Bind(context);
            CloseResultSet();
            ReadParameters(context);
            if (columnInfos == null) {
                columnInfos = GetColumnInfo();
            }
            if (emptyRow == null) {
                emptyRow = new RowValueTerm(GetText(), null, context);
                for (int i = 0; i < columnInfos.Length; i++) {
                    emptyRow.AddValue(ConstantValue.NullValue);
                }
            }
        }

        public override IRowValue FindRow(IRowCollection row) {
            if (resultSet == null) {
                resultSet = OpenResultSet(row);
            }
            if (resultSet == null) {
                return emptyRow;
            }
            if (!resultSet.Next()) {
                CloseResultSet();
                return emptyRow;
            }
            IRecordList result = new RowValueTerm(GetText(), null, context);
            for (int i = 0; i < resultSet.GetColumnCount(); i++) {
                result.AddValue(CreateValue(resultSet, i));
            }
            return result;
        }

        public override void Detach() {
            CloseResultSet();
            base.Detach();
        }

        /// <summary>Every column slot is this source.</summary>
        public override IRowNode[] GetArray() {
            IRowNode[] nodes = new IRowNode[columnInfos.Length];
            for (int i = 0; i < nodes.Length; i++) {
                nodes[i] = this;
            }
            return nodes;
        }

        /// <summary>A column of the result set under its table; out of range, the term itself (CompositeTerm's).</summary>
        public override ColumnInfo GetColumnInfo(int table, int column) {
            if (column < 0 || column >= columnInfos.Length) {
                return base.GetColumnInfo(table, column);
            }
            ColumnInfo info = columnInfos[column];
            return MetaInfo.CreateFrom(table, info.GetTableName(), info.GetTableAlias(), info.GetColumnName(), info.GetColumnAlias(), info);
        }
    }
}
