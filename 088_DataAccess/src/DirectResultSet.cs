/*
 * Reads rows from a line reader: the row total is the reader's current line count, and each cell
 * is the reader's range at the cursor row and column index.
 */
namespace DataAccess {
    using System;
    using EvdeFen.Sql;

    internal sealed class DirectResultSet : BaseResultSet {
        private ILineReader lineReader;

        public DirectResultSet(IConnectionHost a, SqlStatement b, ILineReader d) : base(a, b) {
            this.lineReader = d;
        }

        public override void Initialize(KeyValueMap<string, ColumnInfoCollection> a) {
            base.Initialize(a);
        }

        public override int GetRowTotal() {
            if (this.lineReader != null) {
                return this.lineReader.GetCurrentLine();
            }
            return 0;
        }

        protected internal override string ReadColumnValue(int a) {
            if (this.lineReader != null)
            {
                return this.lineReader.GetRange(this.CurrentRow, a);
            }
            return null;
        }

        /// <summary>
        /// Unless KeepSource is set, the old reader skips a line before the new one replaces it;
        /// the cursor then returns before the first row.
        /// </summary>
        internal override void ReloadSource(Object a) {
            if (this.lineReader != null && !this.KeepSource)
                this.lineReader.SkipLine();
            this.lineReader = (ILineReader) a;
            base.RestoreState(null);
        }
    }
}
