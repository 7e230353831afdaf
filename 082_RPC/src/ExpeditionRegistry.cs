/*
 * Keeps three maps. One holds ExpeditionSession objects by client session key, created on demand
 * by ServeurExpedition. Another holds sessions by integer expedition id, filled by
 * CreerExpedition. The third holds stream writers that receive every notification. Launch, pause,
 * resume and cancel look the expedition up by id and forward to its sending service, or return an
 * "is not prepared" error task. Each map has its own lock, and readers copy values under the lock
 * and work on the copy outside it. Ended ids move to idPrecedentes so that new ids keep growing
 * past them.
 */
using GalroVik.FW.Classe;
using GalroVik.FW.Events;
using System.Collections.Generic;
using System.Linq;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using MyException.FW.Classe;
using MyIdentity.Server.MyEnum;
using MyIdentity.Service.Converters;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service;
using MyKernel.RPC.Client.Converters;
using MyMessenger.BI.Service.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.BI.Classe;
using MyCore.FW.Helper;
using MyServer.RPC.ServiceExpedition;
using MyServer.Service;
using TelbeZa.RPC;

/// <summary>
/// Registre des sessions et des callbacks d'envoi.
/// </summary>
internal static partial class ExpeditionRegistry
{
    /// <summary>
    /// Text subscribers told of each expedition launch and end; they are invoked with a null
    /// sender.
    /// </summary>
    private static EventHandler<MessageEventArgs>? messageHandler;

    /// <summary>
    /// Guards sessions only.
    /// </summary>
    private static readonly object verrou = new object();

    /// <summary>
    /// Guards both expeditions and idPrecedentes, so id allocation sees running and ended ids
    /// together.
    /// </summary>
    private static readonly object verrouExpeditions = new object();

    private static readonly Dictionary<int, ExpeditionSession> expeditions = new Dictionary<int, ExpeditionSession>();

    private static readonly object verrouCallBacks = new object();

    /// <summary>
    /// One writer per session key; subscribing the same key again replaces its writer.
    /// </summary>
    private static readonly Dictionary<CleSession, ExpeditionCallbackWriter> callBacks = new Dictionary<CleSession, ExpeditionCallbackWriter>();

    /// <summary>
    /// Sessions by session key; the expeditions above are keyed by expedition id.
    /// </summary>
    private static readonly Dictionary<CleSession, ExpeditionSession> sessions = new Dictionary<CleSession, ExpeditionSession>();

    /// <summary>
    /// Ids of the expeditions that have ended.
    /// </summary>
    private static readonly List<int> idPrecedentes = new List<int>();

    internal static void AddEventHandlerMessage(EventHandler<MessageEventArgs> handler) { messageHandler += handler; }

    internal static void RemoveEventHandlerMessage(EventHandler<MessageEventArgs> handler) { messageHandler -= handler; }

    /// <summary>
    /// Opens the sending service of a session and, when a stream is given, subscribes it.
    /// </summary>
    internal static void Initialiser(CleSession cleSession, Jeton jeton, bool isPourExpedition, IServerStreamWriter<CallBackResponseExpedition>? stream, IServiceExpeditionCallBack? callBack)
    {
        // The session is created or reused first, so Initialiser always acts on the sending
        // service of the registered session.
        ExpeditionSession session = ServeurExpedition(cleSession, jeton, isPourExpedition, stream, callBack);
        session.Os.Initialiser(jeton, isPourExpedition);
    }

    /// <summary>
    /// Gets the session of a key, or creates it with a server-side expedition whose callbacks go to the subscribed streams
    /// (or to the caller's callback).
    /// </summary>
    internal static ExpeditionSession ServeurExpedition(CleSession cleSession, Jeton jeton, bool isPourExpedition, IServerStreamWriter<CallBackResponseExpedition>? stream, IServiceExpeditionCallBack? callBack)
    {
        ExpeditionSession session;
        lock (verrou)
        {
            // A new session is built when the key is unknown or the stored token compares unequal
            // to the given one; the old session is then overwritten.
            if (!sessions.TryGetValue(cleSession, out session!) || session.GetJeton() != jeton)
            {
                // Activity is logged only for tokens that name a project.
                if (jeton != null && !string.IsNullOrEmpty(jeton.NomProjet))
                    ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.ExpeditionDiffusion, jeton);
                // Without a caller callback, a ServiceExpeditionServeur.CallBackHandler receives
                // the engine's callbacks.
                IExpeditionSimple expedition = new MyMessenger.Engine.Processus.Expedition(callBack ?? new ServiceExpeditionServeur.CallBackHandler());
                // The session key's Cle is stored as the session's ip argument.
                session = new ExpeditionSession(new ServiceExpeditionServeur(), jeton!, jeton?.NomProjet!, cleSession.Cle, expedition);
                sessions[cleSession] = session;
            }
        }
        // Subscription runs after the lock is released, and Abonner looks the session up again by
        // key.
        if (stream != null)
            Abonner(cleSession, stream);
        return session;
    }

    internal static ExpeditionSession? GetSession(CleSession cleSession)
    {
        lock (verrou)
            return sessions.TryGetValue(cleSession, out ExpeditionSession? session) ? session : null;
    }

    internal static ExpeditionSession? GetSession(Jeton jeton)
    {
        // Only the user name and product are compared; if several sessions match, the first in
        // dictionary order is returned.
        lock (verrou)
            return sessions.Values.FirstOrDefault(s => s.GetJeton() != null && s.GetJeton().NomUtilisateur == jeton.NomUtilisateur && s.GetJeton().Produit == jeton.Produit);
    }

    internal static void Abonner(CleSession cleSession, IServerStreamWriter<CallBackResponseExpedition> stream)
    {
        // For an unregistered key, the writer is built with a null expedition and token, and no
        // listener is subscribed.
        ExpeditionSession? session = GetSession(cleSession);
        lock (verrouCallBacks)
            callBacks[cleSession] = new ExpeditionCallbackWriter(session?.GetExpedition()!, session?.GetJeton()!, stream);
        // AbonnerEcouteur is called on every subscription, including one that replaces an earlier
        // writer.
        session?.GetExpedition()?.AbonnerEcouteur();
    }

    internal static void Desabonner(CleSession cleSession)
    {
        lock (verrouCallBacks)
            callBacks.Remove(cleSession);
    }

    internal static void Fermer(CleSession cleSession)
    {
        // The writer is removed before the session, so no further broadcast reaches this key while
        // it closes.
        Desabonner(cleSession);
        SupprimerSession(cleSession);
    }

    internal static void SupprimerSession(CleSession cleSession)
    {
        lock (verrou)
            sessions.Remove(cleSession);
    }

    /// <summary>
    /// Prepares an expedition asked for by a client.
    /// </summary>
    internal static (int idExpedition, GroupePersistantBinaire gpConfiguration, GroupePersistantBinaire gpInfoCompte) PreparerExpedition(int idExpedition, GroupePersistantBinaire gpConfiguration, GroupePersistantBinaire gpInfoCompte, Jeton jeton, string idProgrammation, string nomProgrammation, IExpeditionSimple expedition)
    {
        return CreerExpedition(idExpedition, gpConfiguration, gpInfoCompte, jeton, idProgrammation, nomProgrammation, expedition);
    }

    /// <summary>
    /// Registers an expedition under its id (-1 asks for a new one); an empty configuration is replaced by the saved
    /// configuration of the token's project.
    /// </summary>
    internal static (int, GroupePersistantBinaire, GroupePersistantBinaire) CreerExpedition(int idExpedition, GroupePersistantBinaire gpConfiguration, GroupePersistantBinaire gpInfoCompte, Jeton jeton, string idProgrammation, string nomProgrammation, IExpeditionSimple expedition)
    {
        // An empty configuration is replaced by the project's saved configuration, which is
        // returned to the caller.
        if (gpConfiguration.IsEmpty())
            gpConfiguration = ListeIdExpeditionsPrecedentes(jeton);
        lock (verrouExpeditions)
        {
            // Ended ids count too, so an id is never reused. For example, running {2, 5} and ended
            // {7} give 8, and with no ids DefaultIfEmpty(-1) gives 0.
            if (idExpedition == -1)
                idExpedition = expeditions.Keys.Concat(idPrecedentes).DefaultIfEmpty(-1).Max() + 1;
            ServiceProjetsServeur.JournaliserActivite(EnumTypeActivite.ExpeditionDiffusion, jeton, "idExpedition:" + idExpedition + ",idProgrammation:" + idProgrammation + ",nom:" + nomProgrammation);
            // Registering an existing id replaces its session; these sessions have an empty ip.
            expeditions[idExpedition] = new ExpeditionSession(new ServiceExpeditionServeur(), jeton, jeton.NomProjet, string.Empty, expedition);
        }
        return (idExpedition, gpConfiguration, gpInfoCompte);
    }

    private static ExpeditionSession? Expedition(int idExpedition)
    {
        lock (verrouExpeditions)
            return expeditions.TryGetValue(idExpedition, out ExpeditionSession? session) ? session : null;
    }

    private static Task<RetourAvecErreur> Inconnue(int idExpedition)
    {
        return Task.FromResult(new RetourAvecErreur("Expedition " + idExpedition + " is not prepared"));
    }

    internal static Task<RetourAvecErreur> LancerAsync(int idExpedition, CleSession cleSession)
    {
        // An unknown id yields an "is not prepared" error task instead of null.
        return Expedition(idExpedition)?.Lancer(idExpedition) ?? Inconnue(idExpedition);
    }


    internal static Task<RetourAvecErreur> Pause(int idExpedition, string idDiffusion, Jeton? jeton)
    {
        // Pause, resume and cancel go to the expedition's sending service, not through the
        // session.
        return Expedition(idExpedition)?.GetExpedition().Pause(idExpedition, idDiffusion) ?? Inconnue(idExpedition);
    }


    internal static Task<RetourAvecErreur> Reprendre(int idExpedition, string idDiffusion, CleSession? cleSession)
    {
        return Expedition(idExpedition)?.GetExpedition().Reprendre(idExpedition, idDiffusion) ?? Inconnue(idExpedition);
    }

    internal static Task<RetourAvecErreur> Annuler(int idExpedition, string idDiffusion, Jeton? jeton)
    {
        return Expedition(idExpedition)?.GetExpedition().Annuler(idExpedition, idDiffusion) ?? Inconnue(idExpedition);
    }


    /// <summary>
    /// An ended expedition leaves the running ones and joins the previous ids.
    /// </summary>
    internal static void RetirerExpedition(int idExpedition)
    {
        lock (verrouExpeditions)
        {
            // Only ids that were actually running are recorded, so a repeated call adds no
            // duplicate.
            if (expeditions.Remove(idExpedition))
                idPrecedentes.Add(idExpedition);
        }
    }

    internal static RetourAvecErreur<List<int>> IdExpeditionsPrecedentes()
    {
        // A copy is returned so callers cannot change the list under the lock.
        lock (verrouExpeditions)
            return new RetourAvecErreur<List<int>>(idPrecedentes.ToList());
    }


    /// <summary>
    /// The configuration that a file scan or a new expedition reads: the saved configuration of the token's project.
    /// </summary>
    internal static GroupePersistantBinaire ListeIdExpeditionsPrecedentes(Jeton? jeton)
    {
        // A null token or a project without configuration gives the default, empty group.
        var configuration = jeton == null ? null : ServiceProjetsServeur.Singleton.Configurations.GetByNomProjet(jeton.NomProjet);
        // The configuration is saved in full (EnumEnregistrerArgs.Complet) into a binary group.
        return configuration == null ? default : EnregistrableHelper.Enregistrer(configuration, EnumEnregistrerArgs.Complet);
    }

    /// <summary>
    /// The running tasks of one expedition, or of all when idDemandeur is -1.
    /// </summary>
    internal static OperationsEnCours IsOperationsEnCours(int idDemandeur)
    {
        List<ExpeditionSession> liste;
        // Sessions are chosen under the lock but queried outside it.
        lock (verrouExpeditions)
            liste = expeditions.Where(e => idDemandeur == -1 || e.Key == idDemandeur).Select(e => e.Value).ToList();
        List<TacheEnCours> taches = new List<TacheEnCours>();
        foreach (ExpeditionSession session in liste)
        {
            RetourAvecErreur<OperationsEnCours> retour = session.GetExpedition().IsOperationEnCours();
            // Null or failed results and results without TachesEnCours are skipped.
            if (retour != null && retour.IsOperationReussie && retour.Retour.TachesEnCours != null)
                taches.AddRange(retour.Retour.TachesEnCours);
        }
        // No task at all gives the shared AucuneOperations; otherwise the tasks of all chosen
        // expeditions are merged.
        return taches.Count == 0 ? OperationsEnCours.AucuneOperations : new OperationsEnCours(string.Empty, taches);
    }

    private static void Ecrire(CallBackResponseExpedition message)
    {
        List<ExpeditionCallbackWriter> writers;
        // Writers are copied under the lock so that stream writes happen outside it.
        lock (verrouCallBacks)
            writers = callBacks.Values.ToList();
        // Writers whose CallBack is null are skipped.
        foreach (ExpeditionCallbackWriter writer in writers)
            if (writer.CallBack != null)
                writer.WriteCallback(message);
    }

    internal static void NotifierEtatExpedition(int idExpedition, string idDiffusion, EnumEtatProgression etat, int nbDiffusionTotal, int nbDiffusionFini, int nbDiffusionEnCours, string destinataires, string erreur, int? progression, string idProgrammation, Jeton jeton)
    {
        // Every notification goes to every subscribed writer, whatever its session or token.
        Ecrire(new CallBackResponseExpedition
        {
            EtatExpedition = new EtatExpeditionProto
            {
                IdExpedition = idExpedition,
                IdDiffusion = idDiffusion,
                NbDiffusionTotal = nbDiffusionTotal,
                NbDiffusionFini = nbDiffusionFini,
                NbDiffusionEnCours = nbDiffusionEnCours,
                Progression = progression,
                Etat = OperationEnCoursHelper.ToProto(etat),
                Destinataires = destinataires,
                Erreur = erreur,
                IdProgrammation = idProgrammation,
                Jeton = ConverterIdentityHelper.ToProto(jeton)
            }
        });
    }

    internal static void NotifierLancerExpedition(int idExpedition, string idProgrammation, Jeton jeton, DateTime lancement, string nomExpedition)
    {
        // The text joins the id, name, user and project; a null token leaves blanks instead of
        // throwing.
        messageHandler?.Invoke(null, new MessageEventArgs("Expedition " + idExpedition + " " + nomExpedition + " " + jeton?.NomUtilisateur + " " + jeton?.NomProjet));
        // The time is made UTC before ToTimestamp, which protobuf Timestamp requires.
        Ecrire(new CallBackResponseExpedition
        {
            LancerExpedition = new LancerExpeditionProto
            {
                IdExpedition = idExpedition,
                IdProgrammation = idProgrammation,
                NomExpedition = nomExpedition,
                Jeton = ConverterIdentityHelper.ToProto(jeton),
                Lancement = lancement.ToUniversalTime().ToTimestamp()
            }
        });
    }

    internal static void NotifierExpeditionTerminee(int idExpedition, string idProgrammation, Jeton jeton)
    {
        messageHandler?.Invoke(null, new MessageEventArgs("Expedition " + idExpedition + " " + jeton?.NomUtilisateur + " " + jeton?.NomProjet));
        Ecrire(new CallBackResponseExpedition
        {
            ExpeditionTermined = new ExpeditionTerminedProto
            {
                IdExpedition = idExpedition,
                IdProgrammation = idProgrammation,
                Jeton = ConverterIdentityHelper.ToProto(jeton)
            }
        });
    }

    internal static void NotifierLancerDiffusion(int idExpedition, string idDiffusion, DateTime lancement, string idProgrammation, Jeton jeton, string nomDiffusion)
    {
        Ecrire(new CallBackResponseExpedition
        {
            LancerDiffusion = new LancerDiffusionProto
            {
                IdExpedition = idExpedition,
                IdDiffusion = idDiffusion,
                IdProgrammation = idProgrammation,
                NomDiffusion = nomDiffusion,
                Lancement = lancement.ToUniversalTime().ToTimestamp(),
                Jeton = ConverterIdentityHelper.ToProto(jeton)
            }
        });
    }

    internal static void NotifierDiffusionTerminee(int idExpedition, string idDiffusion, EnumEtatProgression etat, string idProgrammation, Jeton jeton)
    {
        Ecrire(new CallBackResponseExpedition
        {
            DiffusionTermined = new DiffusionTerminedProto
            {
                IdExpedition = idExpedition,
                IdDiffusion = idDiffusion,
                IdProgrammation = idProgrammation,
                Etat = OperationEnCoursHelper.ToProto(etat),
                Jeton = ConverterIdentityHelper.ToProto(jeton)
            }
        });
    }

    /// <summary>
    /// Cancels every running expedition.
    /// </summary>
    internal static RetourAvecErreur ArreterOperations()
    {
        List<int> ids;
        lock (verrouExpeditions)
            ids = expeditions.Keys.ToList();
        foreach (int id in ids)
        {
            // Cancellations run one at a time and block on each result; the first failure is
            // returned and later expeditions are left running.
            RetourAvecErreur retour = Annuler(id, string.Empty, null).Result;
            if (!retour.IsOperationReussie)
                return retour;
        }
        // Also reached when no expedition is running.
        return RetourAvecErreur.OperationReussie;
    }
}
