using GalroVik.FW.Classe;
using System.Collections.Generic;

/// <summary>
/// Registre des callbacks de sérialisation et de licence par session.
/// </summary>
internal static partial class SessionRegistry
{
    #region Fields

    /// <summary>
    /// Each dictionary has its own lock, so serialisation and licence registrations do not block
    /// each other.
    /// </summary>
    private static readonly object serialisationLock;

    private static readonly Dictionary<CleSession, SerialisationCallBackWriter> serialisationCallBacks;

    private static readonly object licenceLock;

    private static readonly Dictionary<CleSession, LicenceAuthCallBackWriter> licenceCallBacks;

    private static readonly System.Timers.Timer timer;

    #endregion

    #region Methods

    static SessionRegistry()
    {
        serialisationLock = new object();
        serialisationCallBacks = new Dictionary<CleSession, SerialisationCallBackWriter>();
        licenceLock = new object();
        licenceCallBacks = new Dictionary<CleSession, LicenceAuthCallBackWriter>();
        // The timer is created last, so both dictionaries exist before Timer_Elapsed can run.
        timer = new System.Timers.Timer(ObtenirIntervalle());
        timer.AutoReset = true;
        // Starting with AutoReset true makes Elapsed fire repeatedly on thread-pool threads, which
        // is why the dictionaries are locked.
        timer.Enabled = true;
        timer.Elapsed += Timer_Elapsed;
    }

    #endregion
}
