/*
 * Holds the result of one queued batch statement: the affected-row count, which starts at 0, and
 * the error, which stays null until SetError is called.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class BatchOperation2
    {
        private SqlParser parser;
        /// <summary>
        /// ExecuteBatches in MemoryBatchManager sets this to 1 or 0 for each operation, not to a
        /// row count.
        /// </summary>
        private int affectedRows;
        private Exception error;

        public BatchOperation2(SqlParser parser)
        {
            this.parser = parser;
            this.affectedRows = 0;
        }

        public void SetAffectedRows(int affectedRows)
        {
            this.affectedRows = affectedRows;
        }

        public void SetError(Exception error)
        {
            this.error = error;
        }

        public int GetAffectedRows()
        {
            return this.affectedRows;
        }

        public Exception GetError()
        {
            return this.error;
        }
    }
}
