using System.Collections.Generic;
using GalroVik.FW.Classe;

internal static class SessionRegistry2
{
    private static readonly object _sync = new object();

    /// <summary>
    /// Holds at most one console writer for each session key.
    /// </summary>
    private static readonly Dictionary<CleSession, ConsoleCallBackWriter> _dicoServeursExpeditions =
        new Dictionary<CleSession, ConsoleCallBackWriter>();
}
