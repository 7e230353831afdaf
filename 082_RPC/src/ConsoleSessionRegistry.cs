/*
 * Broadcasts console callbacks to every writer held in a session-keyed dictionary. Each public
 * method builds one CallBackResponseConsole carrying a single payload and hands it to Envoyer for
 * the fan-out. The payload is a log message, an added project, a removed project or a secondary
 * server state.
 */
using System.Collections.Generic;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using MyServer.RPC.Converters;
using TelbeZa.RPC;

internal static partial class ConsoleSessionRegistry
{
    private static readonly object _sync = new object();

    /// <summary>
    /// Guarded by _sync. Because it is keyed by session, each session maps to at most one console
    /// writer.
    /// </summary>
    private static readonly Dictionary<CleSession, ConsoleCallBackWriter> _dicoServeursExpeditions =
        new Dictionary<CleSession, ConsoleCallBackWriter>();

    /// <summary>
    /// Sends one callback to every console listening.
    /// </summary>
    private static void Envoyer(CallBackResponseConsole response)
    {
        List<ConsoleCallBackWriter> writers;
        lock (_sync)
        {
            // The values are copied under the lock and written outside it. A slow or blocking
            // write therefore does not hold _sync, and changes to the dictionary cannot disturb
            // the enumeration.
            writers = new List<ConsoleCallBackWriter>(_dicoServeursExpeditions.Values);
        }

        foreach (ConsoleCallBackWriter writer in writers)
        {
            writer.WriteCallback(response);
        }
    }

    public static void Journaliser(string message)
    {
        // Null strings are replaced with empty ones, here and below, before they reach the
        // message.
        Envoyer(new CallBackResponseConsole { Journaliser = new JournaliserProto { Message = message ?? string.Empty } });
    }

    public static void Journaliser(GroupePersistantBinaire backUp, string nomServ, string nomProj)
    {
        // nomServ fills NomProjet and nomProj fills NomFichierPersistance.
        Envoyer(new CallBackResponseConsole { AjoutProjet = new AjoutProjetProto { Groupe = backUp.ToProto(), NomProjet = nomServ ?? string.Empty, NomFichierPersistance = nomProj ?? string.Empty } });
    }

    public static void SupprimerProjet(string idProj)
    {
        Envoyer(new CallBackResponseConsole { SupprimerProjet = new SupprimerProjetProto { NomProjet = idProj ?? string.Empty } });
    }

    public static void Journaliser(GroupePersistantBinaire backUp, EnumEtatConnexion etatServAct)
    {
        Envoyer(new CallBackResponseConsole { EtatServeurSecondaire = new EtatServeurSecondaireProto { ServeurSecondaire = backUp.ToProto(), EtatConnexion = etatServAct.ToProto() } });
    }
}
