/*
 * Assembles parsed CSV fields into rows and hands them to the result sink of a shared
 * CacheContext. OnIdle appends one field to the current row, and ResumeIdle ends that row: the
 * first row becomes the column header, and every later row is queued until batchSize rows are
 * pending, when FlushRows sends them on. Failures while a row is ended are stored in error rather
 * than thrown.
 */
namespace DataAccess {
    using System;
    
    
    class CsvRecordHandler : IIdleHandler {
        
        private CacheContext context;
        
        private Exception error;
        
        private ItemList<object> currentRow;
        
        private ItemList<ItemList<object>> pendingRows;
        
        private ColumnIndex columns;
        
        private string separator;
        
        public static int ModeAsIs = 0;
        
        public static int ModeSplitList = 1;
        
        public static int ModeReplace = 2;
        
        private int mode;
        
        private int batchSize;
        
        private bool keepEmptyRows;
        
        private bool headerRead;
        
        /// <summary>
        /// Hands each queued row to the sink in queue order and flushes after every single row,
        /// then starts a new empty queue.
        /// </summary>
        private void FlushRows() {
            for (int index = 0; (index < pendingRows.GetCount()); index = (index + 1)) {
                this.context.GetResultSink().AddRow(pendingRows.Get(index));
                this.context.FlushResults();
            }
            pendingRows = new ItemList<ItemList<object>>();
        }
        
        /// <summary>
        /// Header fields are stored unchanged. After the header, mode decides the form: as is,
        /// passed through StringUtil.Split on the separator and stored as a list, or rewritten with
        /// String.Replace, e.g. separator ";" turns "a;b" into "a,b". A mode other than these three
        /// drops the field.
        /// </summary>
        public void OnIdle(string value) {
            if (headerRead) {
                if ((this.mode == ModeAsIs)) {
                    currentRow.Add(value);
                    return;
                }
                if ((this.mode == ModeSplitList)) {
                    currentRow.Add(StringUtil.ToList(StringUtil.Split(value, separator)));
                    return;
                }
                if ((this.mode == ModeReplace)) {
                    currentRow.Add(value.Replace(separator, ","));
                    return;
                }
            }
            else {
                currentRow.Add(value);
            }
        }
        
        public void ResumeIdle() {
            try {
                if ((!headerRead)) {
                    columns = new ColumnIndex();
                    for (int index = 0; (index < currentRow.GetCount()); index = (index + 1)) {
                        columns.Set(currentRow.Get(index), index);
                    }
                    this.context.GetResultSink().SetHasHeader(true);
                    this.context.GetResultSink().SetColumns(columns);
                    headerRead = true;
                }
                else {
                    // A row with no fields is skipped unless keepEmptyRows is set.
                    if (((currentRow.GetCount() > 0) 
                                || keepEmptyRows)) {
                        pendingRows.Add(currentRow);
                        // Only an exact match flushes, so a batchSize of zero or less never
                        // flushes here; with 3, the third queued row triggers it.
                        if ((pendingRows.GetCount() == batchSize)) {
                            this.FlushRows();
                        }
                    }
                }
                // A fresh list is needed because the queued row keeps a reference to the old one.
                currentRow = new ItemList<object>();
            } catch (Exception ex) {
                // An exception before the reset above leaves currentRow holding its fields.
                error = new ProviderException("CSVHandler", StringUtil.GetMessage(ex));
            }
        }
    }
}
