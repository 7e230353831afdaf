// Enumerations of the OData driver, written from their callers (member names as called; their
// order is not known from the callers and carries no meaning there).
namespace ODataProvider {
    /// <summary>The stage of a connection that an action runs in (0: none yet).</summary>
    internal enum ConnectionStage {
        Idle,
        Connect,
        Initiate,
        Reauthenticate,
        Metadata,
        Query,
        Execute,
        AfterOperation,
        Disconnect,
        Ifc
    }

    /// <summary>The part of a date that the date functions (DATEPART, DATEDIFF, DATE_TRUNC, EXTRACT) take.</summary>
    internal enum DatePart {
        None,
        Year,
        Quarter,
        Month,
        Week,
        Day,
        DayOfYear,
        Weekday,
        Hour,
        Minute,
        Second,
        Millisecond,
        Microsecond,
        Nanosecond,
        TzOffset,
        IsoWeek,
        IsoWeekday,
        IsoYear,
        NONE,
        CC,
        CC2,
        CC3,
        CC4,
        YEAR,
        QUARTER,
        MONTH,
        WEEK,
        WEEK1,
        WEEK7,
        DAY,
        WEEKDAY,
        HOUR,
        MINUTE,
        SECOND
    }
}
