/*
 * Turns per-field callbacks into result-set rows: Execute appends each field to the current record
 * and Finish closes it. The first record closed becomes the header, mapped name to position and
 * handed to the result set; later records are queued and pushed in batches. For data fields, mode
 * is compared with the three static mode values to choose the transform applied. An exception in
 * Finish is stored in error instead of thrown, and then currentRow is not reset.
 */
namespace SqlFunctions {
    internal class CsvRecordHandler : IStatementSink {
        private ConnectionProperties properties;
        private System.Exception error;
        private TypedList<object> currentRow;
        private TypedList<TypedList<object>> pendingRows;
        private SynchronizedHashtable columnIndexes;
        private string delimiter;
        private int mode;
        private int batchSize;
        private bool keepEmptyRows;
        private bool headerRead;
        /// <summary>
        /// Adds every queued row to the result set, flushing after each one, then starts a fresh
        /// queue so the same rows are not added twice.
        /// </summary>
        private void FlushRows() {
            for (int i = 0; i < pendingRows.GetCount(); i++) {
                properties.GetResultSet().AddRow(pendingRows.ItemAt(i));
                properties.Flush();
            }
            pendingRows = new TypedList<TypedList<object>>();
        }
        public void Execute(string value) {
            // Header fields are stored exactly as read, since they become the keys of the column
            // map.
            if (this.headerRead) {
                if (mode == ModePlain) {
                    currentRow.Add(value);
                    return;
                }
                if (mode == ModeDecoded) {
                    currentRow.Add(StringUtil2.ToText(StringUtil2.DecodeValue(value, this.delimiter)));
                    return;
                }
                if (mode == ModeReplaceDelimiter) {
                    currentRow.Add(value.Replace(this.delimiter, ","));
                    return;
                }
            } else {
                currentRow.Add(value);
            }
        }
        public void Finish() {
            try {
                if (!this.headerRead) {
                    this.columnIndexes = new SynchronizedHashtable();
                    for (int i = 0; i < currentRow.GetCount(); i++) {
                        this.columnIndexes.Put(currentRow.ItemAt(i), i);
                    }
                    properties.GetResultSet().SetHasHeader(true);
                    properties.GetResultSet().SetColumnIndex(this.columnIndexes);
                    this.headerRead = true;
                } else if (currentRow.GetCount() > 0 || keepEmptyRows) {
                    pendingRows.Add(currentRow);
                    if (pendingRows.GetCount() == batchSize) {
                        FlushRows();
                    }
                }
                currentRow = new TypedList<object>();
            } catch (System.Exception ex) {
                error = new ProviderException("CSVHandler", StringUtil2.GetMessage(ex));
            }
        }
        public static int ModePlain = 0;
        public static int ModeDecoded = 1;
        public static int ModeReplaceDelimiter = 2;
    }
}
