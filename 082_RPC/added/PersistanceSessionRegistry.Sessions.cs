using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service;
using GalroVik.FW.Classe;
using Grpc.Core;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance;
using MyServer.Service;
using MyTranslation.FW;
using TelbeZa.RPC;
using Jeton = MyKernel.BI.Classe.Jeton;

/// <summary>
/// The project persistence's sessions (one callback handler per client session) and the
/// project-wide locks that one client holds at a time (ETL management, mapping tables, the
/// resending of failed messenger e-mails).
/// </summary>
internal static partial class PersistanceSessionRegistry
{
    #region Sessions

    /// <summary>
    /// Opens the session with its token, configuration and persistence (Initialiser), or gives an
    /// open session its callback stream (Abonner, which passes no token).
    /// </summary>
    internal static RetourAvecErreur EnregistrerSession(CleSession cleSession, Jeton jeton, ConfigurationMySystemLocal configuration,
        ServicePersistanceMySystemFichierBase servicePersistance, IServerStreamWriter<CallBackResponsePersistanceMySystem> callBack)
    {
        lock (verrouSessions)
        {
            if (jeton is null && sessions.TryGetValue(cleSession, out var handler))
            {
                handler.CallBack = callBack;
                handler.ResetExpiry();
                return RetourAvecErreur.OperationReussie;
            }
            if (jeton is null)
                return new RetourAvecErreur(false, Traduction.rs_ErreurSessionServeur);
            sessions[cleSession] = new CallBackPersistanceHandler(jeton, configuration, servicePersistance, callBack);
        }
        return RetourAvecErreur.OperationReussie;
    }

    internal static CallBackPersistanceHandler GetCallBackHandler(CleSession cleSession)
    {
        lock (verrouSessions)
            return sessions.GetValueOrDefault(cleSession);
    }

    /// <summary>
    /// Keeps the session alive for another period.
    /// </summary>
    internal static RetourAvecErreur Ping(CleSession cleSession)
    {
        var handler = GetCallBackHandler(cleSession);
        if (handler is null)
            return new RetourAvecErreur(false, Traduction.rs_ErreurSessionServeur);
        handler.ResetExpiry();
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// The users connected to the served projects, one task per open session.
    /// </summary>
    internal static RetourAvecErreur<OperationsEnCours> IsConnected()
    {
        List<TacheEnCours> taches;
        lock (verrouSessions)
            taches = sessions.Values.Select(x => new TacheEnCours(x.GetJeton(), string.Empty, x.GetJeton()?.NomUtilisateur, DateTime.Now, EnumTypeTache.Persistance, EnumEtatProgression.EnCours, -1, string.Empty, string.Empty)).ToList();
        return new RetourAvecErreur<OperationsEnCours>(taches.Count == 0 ? OperationsEnCours.AucuneOperations : new OperationsEnCours(Traduction.rs_DesUtilisateursConnecteds, taches), true);
    }

    /// <summary>
    /// Asks every connected client to disconnect, through its callback stream.
    /// </summary>
    internal static void DemanderUtilisateurDeconnecter()
    {
        List<CallBackPersistanceHandler> handlers;
        lock (verrouSessions)
            handlers = sessions.Values.ToList();
        handlers.ForEach(x => x.WriteCallback(new CallBackResponsePersistanceMySystem { DemanderUtilisateurDeconnecter = new Empty() }));
    }

    #endregion

    #region Locks

    /// <summary>
    /// Subscribes a handler to the lock changes once, however often it is added.
    /// </summary>
    internal static void AddUniqueHandle(EventHandler<GalroVik.FW.Events.EventArgs<Tuple<Jeton, bool>>> handler)
    {
        jetonModifie -= handler;
        jetonModifie += handler;
    }

    internal static void RemoveUniqueHandle(EventHandler<GalroVik.FW.Events.EventArgs<Tuple<Jeton, bool>>> handler) => jetonModifie -= handler;

    internal static void VerrouillerGestionETL(Jeton jeton) => Verrouiller(verrouGestionETL, accesGestionETL, jeton);

    internal static void DeverrouillerGestionETL(Jeton jeton) => Deverrouiller(verrouGestionETL, accesGestionETL, jeton);

    internal static (bool, Jeton) IsGestionETLVerrouilled() => IsVerrouille(verrouGestionETL, accesGestionETL);

    internal static void VerrouillerTablesCorrespondances(Jeton jeton) => Verrouiller(verrouTablesCorrespondances, accesTablesCorrespondances, jeton);

    internal static void DeverrouillerTablesCorrespondances(Jeton jeton) => Deverrouiller(verrouTablesCorrespondances, accesTablesCorrespondances, jeton);

    internal static (bool, Jeton) IsTablesCorrespondancesVerrouilled() => IsVerrouille(verrouTablesCorrespondances, accesTablesCorrespondances);

    internal static void VerrouillerEmailSiErreurMessenger(Jeton jeton) => Verrouiller(verrouEmailSiErreurMessenger, accesEmailSiErreurMessenger, jeton);

    internal static void DeverrouillerEmailSiErreurMessenger(Jeton jeton) => Deverrouiller(verrouEmailSiErreurMessenger, accesEmailSiErreurMessenger, jeton);

    internal static Tuple<bool, Jeton> HasElementToResend()
    {
        var (verrouille, jeton) = IsVerrouille(verrouEmailSiErreurMessenger, accesEmailSiErreurMessenger);
        return Tuple.Create(verrouille, jeton);
    }

    /// <summary>
    /// The lock goes to the token unless another session holds it.
    /// </summary>
    private static void Verrouiller(object verrou, GestionAccesConcurrents acces, Jeton jeton)
    {
        lock (verrou)
        {
            if (acces.IsUtilised && !EstMemeSession(acces.JetonModificateur, jeton))
                return;
            acces.JetonModificateur = jeton;
            acces.IsUtilised = true;
        }
        jetonModifie?.Invoke(null, new GalroVik.FW.Events.EventArgs<Tuple<Jeton, bool>>(Tuple.Create(jeton, true)));
    }

    /// <summary>
    /// Only the session that holds the lock releases it.
    /// </summary>
    private static void Deverrouiller(object verrou, GestionAccesConcurrents acces, Jeton jeton)
    {
        lock (verrou)
        {
            if (!acces.IsUtilised || !EstMemeSession(acces.JetonModificateur, jeton))
                return;
            acces.JetonModificateur = null;
            acces.IsUtilised = false;
        }
        jetonModifie?.Invoke(null, new GalroVik.FW.Events.EventArgs<Tuple<Jeton, bool>>(Tuple.Create(jeton, false)));
    }

    private static (bool, Jeton) IsVerrouille(object verrou, GestionAccesConcurrents acces)
    {
        lock (verrou)
            return (acces.IsUtilised, acces.JetonModificateur);
    }

    private static bool EstMemeSession(Jeton a, Jeton b) => new JetonComparer().Equals(a, b);

    #endregion

    #region Timer

    private static double GetTimerInterval() => TimeSpan.FromSeconds(30).TotalMilliseconds;

    /// <summary>
    /// Sessions that no ping kept alive are dropped.
    /// </summary>
    private static void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        lock (verrouSessions)
            foreach (var cle in sessions.Where(x => x.Value.IsExpired()).Select(x => x.Key).ToList())
                sessions.Remove(cle);
    }

    #endregion
}
