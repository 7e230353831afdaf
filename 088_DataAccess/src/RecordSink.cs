using System;

namespace DataAccess
{
    /// <summary>
    /// Collects column values into rows and writes each row to the writer source.
    /// The first row is used to build the column map.
    /// </summary>
    internal class RecordSink : IIdleHandler
    {
        private string prefix;

        protected internal CacheContext WriterSource;

        protected internal ColumnIndex ColumnMap;

        protected internal ObjectList CurrentRow;

        private bool addRowNumber;

        private bool noHeader;

        private int rowCounter;

        private ITextFormatter formatter;

        protected internal bool LowerCaseNames;

        public ProviderException LastError;

        /// <summary>
        /// Processes a column.
        /// </summary>
        /// <param name="value">value to add to column</param>
        public virtual void OnIdle(string value)
        {
            this.CurrentRow.Add(value);
        }

        /// <summary>
        /// Processes a row.
        /// </summary>
        public virtual void ResumeIdle()
        {
            // The first row builds the map and is skipped unless noHeader is set; every later row
            // is written.
            if (!this.EnsureColumnMap())
            {
                if (addRowNumber)
                {
                    // Counting starts at one and goes up only for rows that are written, never for
                    // the header.
                    CurrentRow.Add((++rowCounter).ToString());
                }

                try
                {
                    ConnectionProperties2 table = WriterSource.Pr();
                    table.dm(true);
                    table.dF(ColumnMap);
                    table.dA(CurrentRow);
                    WriterSource.Pu();
                }
                catch (ProviderException ex)
                {
                    // A failed write is kept here rather than thrown, so later rows still go
                    // through; each new failure replaces the last one.
                    LastError = ex;
                }
            }

            // Reset even when the row is skipped or fails, so values never carry into the next
            // row.
            this.CurrentRow = new ObjectList();
        }

        /// <summary>
        /// Initializes the column map from the current row if not started.
        ///
        /// @return bool true if the current row was used as the header
        /// </summary>
        protected internal bool EnsureColumnMap()
        {
            if (ColumnMap == null)
            {
                ColumnMap = new ColumnIndex();

                int i = 0;
                foreach (Object obj in CurrentRow)
                {
                    String columnName = obj.ToString();
                    if (LowerCaseNames)
                    {
                        columnName = columnName.ToLower();
                    }

                    if (formatter != null)
                    {
                        columnName = formatter.Format(columnName);
                    }

                    if (this.noHeader)
                    {
                        // Replaces any lower-cased or formatted name, so noHeader always yields
                        // Col0, Col1 and so on, and the prefix below still applies.
                        columnName = "Col" + i;
                    }

                    if (prefix != null)
                    {
                        columnName = prefix + columnName;
                    }

                    // Duplicate names all reach the map unchanged; how they resolve depends on
                    // ColumnIndex.
                    ColumnMap.Y(columnName, i++);
                }

                if (addRowNumber)
                {
                    // Placed one past the last header column, matching where ResumeIdle appends
                    // the counter.
                    ColumnMap.Y("rows@next", i);
                }

                // return the result to skip this iterations row since it was
                // the first so it must be a header.
                return !this.noHeader;
            }
            else
            {
                return false;
            }
        }
    }
}
