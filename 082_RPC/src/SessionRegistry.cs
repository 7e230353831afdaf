using GalroVik.FW.Classe;
using System.Collections.Generic;
using System.Linq;
using Grpc.Core;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.Server;
using MyKernel.BI.Classe;
using MyTranslation.FW;
using TelbeZa.RPC;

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

    #region Serialisation

    /// <summary>
    /// Registers the session's serialisation listener.
    /// </summary>
    internal static void AjouterEcouteurSerialisation(CleSession cleSession, IServerStreamWriter<CallBackSerialisationResponse> writer)
    {
        lock (serialisationLock)
            serialisationCallBacks[cleSession] = new SerialisationCallBackWriter(writer);
    }

    /// <summary>
    /// Removes the session's serialisation listener.
    /// </summary>
    internal static void SupprimerEcouteurSerialisation(CleSession cleSession)
    {
        lock (serialisationLock)
            serialisationCallBacks.Remove(cleSession);
    }

    private static List<SerialisationCallBackWriter> GetSerialisationCallBacks()
    {
        lock (serialisationLock)
            return serialisationCallBacks.Values.ToList();
    }

    #endregion

    #region Licences

    /// <summary>
    /// Opens the session's sign-in: a new Authentification, initialised, whose listener stream comes with SetEcouteur.
    /// </summary>
    internal static RetourAvecErreur Initialiser(CleSession cleSession)
    {
        var authentification = new Authentification();
        var retour = authentification.Initialiser();
        if (!retour.IsOperationReussie)
            return retour;
        lock (licenceLock)
            licenceCallBacks[cleSession] = new LicenceAuthCallBackWriter(authentification, null);
        return retour;
    }

    internal static LicenceAuthCallBackWriter GetCallBackWriter(CleSession cleSession)
    {
        lock (licenceLock)
            return licenceCallBacks.GetValueOrDefault(cleSession);
    }

    /// <summary>
    /// Keeps the session alive for another period.
    /// </summary>
    internal static RetourAvecErreur Ping(CleSession cleSession)
    {
        var writer = GetCallBackWriter(cleSession);
        if (writer is null)
            return new RetourAvecErreur(false, Traduction.rs_ErreurSessionServeur);
        writer.ResetExpiry();
        return RetourAvecErreur.OperationReussie;
    }

    internal static void SetEcouteur(CleSession cleSession, IServerStreamWriter<CallBackAuthResponse> responseStream)
    {
        var writer = GetCallBackWriter(cleSession);
        if (writer is not null)
            writer.CallBack = responseStream;
    }

    /// <summary>
    /// A signed-in licence, told to the serialisation listeners.
    /// </summary>
    internal static void ConfirmerAuthentification(CleSession cleSession)
    {
        var authentification = GetCallBackWriter(cleSession)?.Authentification;
        if (authentification is null)
            return;
        foreach (var callBack in GetSerialisationCallBacks())
            callBack.CallBack_Connexion(authentification.Licence, authentification.Jeton);
    }

    /// <summary>
    /// Ends the session's sign-in and tells the serialisation listeners.
    /// </summary>
    internal static void Deconnecter(CleSession cleSession)
    {
        LicenceAuthCallBackWriter writer;
        lock (licenceLock)
        {
            if (!licenceCallBacks.Remove(cleSession, out writer))
                return;
        }
        var authentification = writer.Authentification;
        foreach (var callBack in GetSerialisationCallBacks())
            callBack.CallBack_Deconnexion(authentification.Licence, authentification.Jeton);
        authentification.Deconnecter();
    }

    /// <summary>
    /// Ends every session signed in with the token.
    /// </summary>
    internal static RetourAvecErreur DeconnecterLicence(Jeton jeton)
    {
        List<CleSession> sessions;
        lock (licenceLock)
            sessions = licenceCallBacks.Where(x => x.Value.Authentification.Jeton is { } j && j.Machine == jeton.Machine && j.Session == jeton.Session).Select(x => x.Key).ToList();
        sessions.ForEach(Deconnecter);
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// The signed-in licences, each with its tokens.
    /// </summary>
    /// <summary>
    /// A licence is free for the token unless a sign-in of another machine or session holds it.
    /// </summary>
    internal static bool GetUtilisateurAutorise(AuthUserDTO licence, Jeton jeton)
    {
        lock (licenceLock)
            return !licenceCallBacks.Values.Select(x => x.Authentification).Any(a => a.Licence?.Id == licence.Id && a.Jeton is { } j && (j.Machine != jeton.Machine || j.Session != jeton.Session));
    }

    internal static List<LicenceJetonsDTO> GetAllListLicenceJetonDTOForProxy()
    {
        lock (licenceLock)
            return licenceCallBacks.Values.Select(x => x.Authentification).Where(a => a.Licence != null)
                .GroupBy(a => a.Licence.Id).Select(g => new LicenceJetonsDTO(g.First().Licence, g.Select(a => a.Jeton))).ToList();
    }

    #endregion

    #region Timer

    private static double ObtenirIntervalle() => TimeSpan.FromSeconds(30).TotalMilliseconds;

    /// <summary>
    /// Sign-in sessions that no ping kept alive are ended.
    /// </summary>
    private static void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        List<CleSession> expirees;
        lock (licenceLock)
            expirees = licenceCallBacks.Where(x => x.Value.IsExpired()).Select(x => x.Key).ToList();
        expirees.ForEach(Deconnecter);
    }

    #endregion
}
