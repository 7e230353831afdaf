// BatchResultSetBase, the base of the driver's paged result sets (ResultSetBase2, WrapperResultSet,
// CrossApplyResultSet, MetadataResultSet, PagingResultSet); its readable twin is
// 087's PagedResultSetBase: the closed flag U, the connection M and its logger A, the columns K, the readers' converters p
// built by N() once the columns are set (one reading converter of the connection per column, whose JG turns
// a source text into a value of the asked type and scale), and the paging calls handed to the inner result;
// jek, whether values are kept out of conversion errors (HideCustomerDataInExceptions, 087's
// hideCustomerData), and v(type), whether a conversion failure of a type reads as null rather than
// failing (the types IgnoreTypeErrors lists by name, "*" for all; 087's IsColumnSelected).
using EvdeFen.Sql;

namespace ODataProvider {
    internal abstract class BatchResultSetBase : ResultSetBase, IPageResult {
        protected internal IDataConnection2 M;
        protected internal ILogger A;
        protected internal ColumnInfo[] K;
        protected internal ConverterEngine[] p;
        protected internal bool U;

        protected internal bool jek;
        private int[] ignoredTypes;

        protected internal BatchResultSetBase(IDataConnection2 connection, IResultSet inner) : base(inner) {
            M = connection;
            A = connection is ODataConnection2 ? ((ODataConnection2)connection).GetLogger() : null;
            jek = connection.GetBoolProperty("HideCustomerDataInExceptions", false);
            try {
                ParseIgnoredTypes(connection.GetConnectionProperty("ignoretypeerrors"));
            }
            catch (System.Exception) {
            }
        }

        private void ParseIgnoredTypes(string filter) {
            ignoredTypes = null;
            if (string.IsNullOrEmpty(filter)) return;
            string[] names = filter.Split(',');
            ignoredTypes = new int[names.Length];
            for (int i = 0; i < names.Length; i++) {
                if (names[i].Equals("*")) {
                    ignoredTypes = new int[0];
                    return;
                }
                ignoredTypes[i] = EdmTypeMapper.m(names[i]);
            }
        }

        protected internal bool v(int dataType) {
            if (ignoredTypes == null) return false;
            return ignoredTypes.Length == 0 || System.Array.IndexOf(ignoredTypes, dataType) >= 0;
        }

        /// <summary>Builds the converters of the columns; K must be set before.</summary>
        protected internal void N() {
            int count = K == null ? 0 : K.Length;
            p = new ConverterEngine[count];
            ConverterEngine converter = M == null ? ConverterEngine.CultureFormatter : M.GetSecondaryAccess() ?? ConverterEngine.C(M);
            for (int i = 0; i < count; i++) {
                p[i] = converter;
            }
        }

        public override void Close() {
            U = true;
            K = null;
            p = null;
            base.Close();
        }

        public override ColumnInfo[] GetMetadata() {
            return K;
        }

        public override int GetColumnCount() {
            return K != null ? K.Length : base.GetColumnCount();
        }

        public virtual int GetRowCount() {
            return _innerRS is BatchResultSetBase ? ((BatchResultSetBase)_innerRS).GetRowCount() : 0;
        }

        public override int GetRow() {
            return _innerRS is ResultSetBase ? ((ResultSetBase)_innerRS).GetRow() : -1;
        }

        public virtual bool SetIndexWithinPage(int index) {
            return _innerRS is IPageResult && ((IPageResult)_innerRS).SetIndexWithinPage(index);
        }

        public virtual int GetRowsInPage() {
            return _innerRS is IPageResult ? ((IPageResult)_innerRS).GetRowsInPage() : 0;
        }

        public virtual void SetCacheSize(int size) {
            if (_innerRS is IPageResult) {
                ((IPageResult)_innerRS).SetCacheSize(size);
            }
        }

        public virtual int GetCacheSize() {
            return _innerRS is IPageResult ? ((IPageResult)_innerRS).GetCacheSize() : 0;
        }

        public virtual bool MoveToFirstPage() {
            return _innerRS is IPageResult && ((IPageResult)_innerRS).MoveToFirstPage();
        }

        public virtual bool NextPage() {
            return _innerRS is IPageResult && ((IPageResult)_innerRS).NextPage();
        }

        public virtual bool IsPagingSupport() {
            return _innerRS is IPageResult && ((IPageResult)_innerRS).IsPagingSupport();
        }
    }

    internal partial class ConverterEngine {
        /// <summary>A source text as a value of the given type and scale (the readers' name for Convert).</summary>
        public object JG(string text, int dataType, int scale) {
            return Convert(text, dataType, scale);
        }
    }
}
