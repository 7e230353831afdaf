/*
 * Abstract row reader contract: MoveNext advances, GetOrdinal maps a name to an ordinal, and
 * IsNull, GetString and GetBytes read the current row by ordinal; only same-assembly classes
 * derive.
 */
namespace DataAccess {
    internal abstract class ResultReader {
        private protected ResultReader() {
        }

        public abstract bool MoveNext();

        public abstract string[] GetColumnNames();

        public abstract string[] GetColumnAliases();

        public abstract int GetOrdinal(string a);

        public abstract int GetRowCount();

        public abstract bool IsNull(int a);

        public abstract string GetString(int a);

        public abstract int GetBytes(int a, byte[] b, int d, int e);

        public abstract void Close();
    }
}
