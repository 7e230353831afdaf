using System;
using System.Collections.Generic;
using GalroVik.FW.Classe;
using GalroVik.FW.Events;
using MyKernel.BI.Classe;
using MyServer.Service;

internal static partial class PersistanceSessionRegistry
{
    /// <summary>
    /// Objet de lock pour gérer la concurrence
    /// </summary>
    private static readonly object verrouSessions = new object();

    /// <summary>
    /// Liste des callbacks par session.<para />
    /// La clé est l'identifiant de la session du client
    /// </summary>
    private static readonly Dictionary<CleSession, CallBackPersistanceHandler> sessions = new Dictionary<CleSession, CallBackPersistanceHandler>();

    /// <summary>
    /// Objet de lock pour gérer la concurrence
    /// </summary>
    private static readonly object verrouAcces1 = new object();

    /// <summary>
    /// Each GestionAccesConcurrent is paired with the verrou object declared just above it.
    /// </summary>
    private static readonly GestionAccesConcurrent acces1 = new GestionAccesConcurrent();

    /// <summary>
    /// Objet de lock pour gérer la concurrence
    /// </summary>
    private static readonly object verrouAcces2 = new object();

    private static readonly GestionAccesConcurrent acces2 = new GestionAccesConcurrent();

    /// <summary>
    /// Objet de lock pour gérer la concurrence
    /// </summary>
    private static readonly object verrouAcces3 = new object();

    private static readonly GestionAccesConcurrent acces3 = new GestionAccesConcurrent();

    /// <summary>
    /// Objet de lock pour gérer la concurrence
    /// </summary>
    private static readonly object verrouGestionETL = new object();

    /// <summary>
    /// Same pairing as the single-access fields, using the plural GestionAccesConcurrents type.
    /// </summary>
    private static readonly GestionAccesConcurrents accesGestionETL = new GestionAccesConcurrents();

    /// <summary>
    /// Objet de lock pour gérer la concurrence
    /// </summary>
    private static readonly object verrouTablesCorrespondances = new object();

    private static readonly GestionAccesConcurrents accesTablesCorrespondances = new GestionAccesConcurrents();

    /// <summary>
    /// Objet de lock pour gérer la concurrence
    /// </summary>
    private static readonly object verrouEmailSiErreurMessenger = new object();

    private static readonly GestionAccesConcurrents accesEmailSiErreurMessenger = new GestionAccesConcurrents();

    /// <summary>
    /// Objet de lock pour gérer la concurrence
    /// </summary>
    private static readonly object verrouAccesMultiples4 = new object();

    private static readonly GestionAccesConcurrents accesMultiples4 = new GestionAccesConcurrents();

    private static readonly System.Timers.Timer timer;
    /// <summary>
    /// Not readonly, so subscribers can be added or removed after type initialisation.
    /// </summary>
    private static EventHandler<EventArgs<Tuple<Jeton, bool>>> jetonModifie;

    /// <summary>
    /// The timer starts in the static constructor, so it begins firing on first use of the class;
    /// the interval is read once and AutoReset repeats it until disabled.
    /// </summary>
    static PersistanceSessionRegistry()
    {
        // Démarrer le timer
        timer = new System.Timers.Timer(GetTimerInterval());
        timer.AutoReset = true;
        timer.Enabled = true;
        // Elapsed runs on a thread-pool thread, so OnTimerElapsed may overlap with other callers
        // and with itself if a tick outlasts the interval.
        timer.Elapsed += OnTimerElapsed;
    }
}
