using System.Collections.Concurrent;
using Grpc.Core;
using GalroVik.FW.Classe;
using GalroVik.FW.Events;
using GalroVik.FW.MyEnum;
using MyBuilder.Engine.Service;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Interface;
using MyKernel.RPC.Client;
using TelbeZa.RPC;
using MyException.FW.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service;

// What ServiceCreationTableauServeur and TableauSessionManager.CreerTableauAsync call: a session
// subscribes its callback stream (Abonner), then initialises its table creation, which each later call of the
// session finds again; the creation is dropped when the subscription ends.

internal sealed partial class TableauCreationContext
{
    public ICreationTableauSimple CreationTableau { get => _CreationTableau; set => _CreationTableau = value; }

    public Jeton Jeton { get => _Jeton; set => _Jeton = value; }

    public IServiceCreationTableauCallBack CallBack { get => _CreationTableauCallBack; set => _CreationTableauCallBack = value; }

    public IServiceProgrammationCallBack ProgrammationCallBack { get => _ProgrammationCallBack; set => _ProgrammationCallBack = value; }

    public (bool, ServiceRepartitionClient, ServeurSecondaire) Disponibilite { get => _Repartition; set => _Repartition = value; }
}

internal static partial class TableauSessionManager
{
    private static readonly ConcurrentDictionary<Jeton, DateTime> dernieresActivites = new ConcurrentDictionary<Jeton, DateTime>();

    /// <summary>The session's callback stream, kept for the creation that Initialiser makes next.</summary>
    internal static void Abonner(CleSession session, IServerStreamWriter<ServiceCreationTableauCallBackProto> responseStream, IServiceProgrammationCallBack? programmationCallBack)
    {
        var callBack = new CreationTableauCallBackWriter(responseStream);
        sessions.AddOrUpdate(session,
            _ => new TableauCreationContext { CallBack = callBack, ProgrammationCallBack = programmationCallBack },
            (_, contexte) => { contexte.CallBack = callBack; contexte.ProgrammationCallBack = programmationCallBack; return contexte; });
    }

    internal static ICreationTableauSimple RecupererCreationTableau(CleSession session)
    {
        if (!sessions.TryGetValue(session, out TableauCreationContext? contexte) || contexte.CreationTableau == null)
            throw new KeyNotFoundException(session.ToString());
        DefinirDerniereActivite(contexte.Jeton, DateTime.Now);
        return contexte.CreationTableau;
    }

    internal static void AnnulerCreerTableau(CleSession session, EnumEtatExecution etatExecution)
    {
        if (sessions.TryGetValue(session, out TableauCreationContext? contexte))
            contexte.CreationTableau?.AnnulerCreerTableau(etatExecution, contexte.Jeton);
    }

    internal static void SupprimerCreationTableau(CleSession session)
    {
        if (sessions.TryRemove(session, out TableauCreationContext? contexte))
        {
            contexte.CreationTableau?.Fermer();
            if (contexte.Jeton != null)
                dernieresActivites.TryRemove(contexte.Jeton, out _);
        }
    }

    /// <summary>The last activity of a session's creation, by its token.</summary>
    private static void DefinirDerniereActivite(Jeton token, DateTime date) => dernieresActivites[token] = date;
}

internal static partial class SecondaryServerPool
{
    /// <summary>
    /// The secondary server that takes a table creation: the connected one with the most free processor; with none,
    /// the creation runs on this server (first item true).
    /// </summary>
    internal static (bool, ServiceRepartitionClient, ServeurSecondaire) ObtenirServeurDisponible()
    {
        lock (_ServiceRepartitionsClient_LockObject)
        {
            var disponibles = _ServiceRepartitionsClient
                .Select(x => (client: x.Item1, serveur: x.Item2, disponibilite: x.Item1.GetDisponibilite()))
                .Where(x => x.disponibilite.IsOperationReussie && x.disponibilite.Retour != null)
                .OrderByDescending(x => x.disponibilite.Retour.CPUDisponible)
                .ToList();
            return disponibles.Count == 0 ? (true, null!, null!) : (false, disponibles[0].client, disponibles[0].serveur);
        }
    }
}

internal static partial class TableauSessionManager
{
    /// <summary>The report creations of the open sessions.</summary>
    internal static void AddEventHandlerMessage(EventHandler<MessageEventArgs> handler) { messageHandler += handler; }

    internal static void RemoveEventHandlerMessage(EventHandler<MessageEventArgs> handler) { messageHandler -= handler; }

    /// <summary>
    /// Cancels every table creation in progress.
    /// </summary>
    internal static RetourAvecErreur ArreterOperations()
    {
        foreach (CleSession session in sessions.Keys)
            AnnulerCreerTableau(session, EnumEtatExecution.Annuler);
        return RetourAvecErreur.OperationReussie;
    }

    internal static OperationsEnCours IsOperationsEnCours()
    {
        List<TacheEnCours> taches = sessions.Values.Where(contexte => contexte.Jeton != null)
            .Select(contexte => new TacheEnCours(contexte.Jeton, string.Empty, contexte.Jeton.NomProjet, dernieresActivites.TryGetValue(contexte.Jeton, out DateTime date) ? date : DateTime.MinValue, EnumTypeTache.CreationTableau, EnumEtatProgression.EnCours, -1, null, null))
            .ToList();
        return taches.Count == 0 ? OperationsEnCours.AucuneOperations : new OperationsEnCours(string.Empty, taches);
    }

    /// <summary>The creation of the report's token is dropped and its caller told of the cancellation.</summary>
    internal static Task<RetourAvecErreur> AnnulerReport(Jeton jeton, Jeton jetonAnnulation)
    {
        foreach (KeyValuePair<CleSession, TableauCreationContext> session in sessions.Where(item => Equals(item.Value.Jeton, jeton)).ToList())
        {
            if (sessions.TryRemove(session.Key, out TableauCreationContext? contexte))
            {
                contexte.CallBack?.CallBack_AnnulationCreation(jetonAnnulation);
            }
        }

        return Task.FromResult(RetourAvecErreur.OperationReussie);
    }
}
