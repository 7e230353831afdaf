// Enumerations of the OData driver (member names as the callers use them; their
// order carries no meaning there).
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

    // Enums named by their callers (the connection's token refresh, the filter slicing of the
    // query builders, the matching of columns to a query), each with the members the callers use.

    /// <summary>The state of an access token when the connection checks it (OAuthManager).</summary>
    internal enum TokenRefreshState {
        None,
        Unknown,
        Missing,
        Expired,
        ExpiringSoon
    }

    /// <summary>Where a token value comes from: the one in use, the persisted one, the token response.</summary>
    internal enum TokenValueSource {
        Current,
        Persisted,
        TokenResponse
    }

    /// <summary>How a filter is split for the source: not at all, made false, by functions, as OData v4 allows.</summary>
    internal enum SlicingMode {
        None,
        Falsify,
        FunctionSlicing,
        ODataV4
    }

    /// <summary>How a column matches a query: not, directly, inside an aggregate.</summary>
    internal enum MatchResult {
        None,
        Direct,
        InAggregate
    }

    /// <summary>How much of a name matches: nothing, a part, all of it.</summary>
    internal enum MatchLevel {
        None,
        Partial,
        Full
    }
}
