/*
 * Interval and date-part units, from YEAR down to MICROSECOND.
 */
namespace EvdeFen.Sql {
    public enum SqlIntervalFieldTypes
    {
         YEAR,
         QUARTER,
         MONTH,
         WEEK,
         DAY,
         HOUR,
         MINUTE,
         SECOND,
         MILLISECOND,
         MICROSECOND
    }
}
