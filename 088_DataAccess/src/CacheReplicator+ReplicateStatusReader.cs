/*
 * Reads the single status row that a cache statement returns after a replication page: the last
 * record time, the affected row count and any error message. Each column is looked up by name and
 * is optional. A missing column, a null value or an empty result leaves the field null or zero.
 */
using System;
using EvdeFen.Sql;
namespace DataAccess
{
    internal sealed partial class CacheReplicator
    {
        internal sealed class ReplicateStatusReader
        {
            public DateTimeValue LastRecordTime;
            public int AffectedRowCount;
            public string LastError;
            private IResultSet resultSet;

            public ReplicateStatusReader(IResultSet result)
            {
                resultSet = result;
            }

            public void ReadStatus()
            {
                // Only the first row is read; any further rows are ignored.
                if (resultSet.Next())
                {
                    ColumnInfoCollection columnSet = new ColumnInfoCollection(resultSet.GetMetadata());
                    int num = columnSet.b("LAST_RECORD_MAX_TIME", (string)null);
                    if (num > -1)
                    {
                        object value = resultSet.GetValue(num, 6);
                        if (value != null)
                        {
                            // The time may arrive as a DateTime or as a DateTimeValue; values of
                            // any other type leave LastRecordTime null.
                            if (value is DateTime)
                            {
                                LastRecordTime = new DateTimeValue((DateTime)value);
                            }
                            else
                            {
                                if (value is DateTimeValue)
                                {
                                    LastRecordTime = (DateTimeValue)value;
                                }
                            }
                        }
                    }
                    num = columnSet.b("AFFECTED_ROWS", (string)null);
                    if (num > -1)
                    {
                        object value2 = resultSet.GetValue(num, 11);
                        if (value2 != null)
                        {
                            // The value is unboxed straight to int, so the provider must return
                            // this column as an int.
                            AffectedRowCount = (int)value2;
                        }
                    }
                    num = columnSet.b("LAST_ERROR_MESSAGE", (string)null);
                    if (num > -1)
                    {
                        LastError = (string)resultSet.GetValue(num, 16);
                    }
                }
            }
        }
    }
}
