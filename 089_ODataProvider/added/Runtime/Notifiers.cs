namespace ODataProvider {
    // The kinds of event sinks that the protocol components call back (System.Data.EvdeFen.OData.Interfaces.cs
    // and the *Proxy/*Wrapper classes): no caller reaches a sink through these names, which only
    // group the event interfaces, so they hold no members.

    /// <summary>A sink of events raised while an operation runs (progress, data sent and received, state).</summary>
    internal interface IAsyncNotifier {
    }

    /// <summary>A sink of the rows of a batch or listing, each row with its flags.</summary>
    internal interface IBatchNotifier {
    }

    /// <summary>A sink of bulk values (fields, bulk rows).</summary>
    internal interface IBulkNotifier {
    }
}
