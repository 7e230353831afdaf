using GalroVik.FW.Classe;
using GalroVik.FW.Events;
using System.Collections.Generic;

/// <summary>
/// Registre des sessions et des callbacks d'envoi.
/// </summary>
internal static class ExpeditionRegistry
{
    private static EventHandler<MessageEventArgs>? messageHandler;

    private static readonly object verrou = new object();

    private static readonly object verrouExpeditions = new object();

    /// <summary>
    /// Sessions and callbacks are kept in separate dictionaries, each behind its own lock object.
    /// </summary>
    private static readonly Dictionary<int, ExpeditionSession> expeditions = new Dictionary<int, ExpeditionSession>();

    private static readonly object verrouCallBacks = new object();

    private static readonly Dictionary<CleSession, ExpeditionCallbackWriter> callBacks = new Dictionary<CleSession, ExpeditionCallbackWriter>();
}
