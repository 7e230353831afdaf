/*
 * Wraps a result set through ResultSetBase and counts remaining down on each Next. Once it reaches
 * 0, string values of non-key columns read through GetValue(int) are replaced with "N/A-Trial
 * Version".
 */
using System;
using System.Net.Sockets;
using EvdeFen.Sql;

namespace ODataProvider {
    /// <summary>
    /// This class masks the non-key string values once a fixed number of rows has been read.
    /// </summary>
    internal sealed class TrialLimitResultSet : ResultSetBase {
        private int remaining;

        /// <inheritdoc />
        public TrialLimitResultSet(IResultSet resultSet, int lim) : base(resultSet) {
            this.remaining = lim;
        }

        /// <inheritdoc />
        public override bool Next() {
            // The counter stops at 0. With lim 2, the first row is shown, and the second row is
            // already masked because remaining drops to 0 when it is read. A lim of 0 masks from
            // the start, and a negative lim never masks.
            if (this.remaining > 0) {
                this.remaining--;
            }
            return base.Next();
        }

        /// <summary>
        /// Trial sign
        /// </summary>
        /// <inheritdoc />
        public override object GetValue(int index) {
            object val = base.GetValue(index);
            if (this.remaining == 0 && val is string) {
                ColumnInfo[] metadata = base.GetMetadata();
                if (metadata != null && index < metadata.Length) {
                    ColumnInfo info = metadata[index];
                    if (!info.GetIsKey()) {
                        val = "N/A-Trial Version";
                        // The mask is cut to the column size, so a size of 5 gives "N/A-T".
                        if (info.GetColumnSize() < "N/A-Trial Version".Length) {
                            val = "N/A-Trial Version".Substring(0, info.GetColumnSize());
                        }
                    }
                }
            }
            return val;
        }
    }
}
