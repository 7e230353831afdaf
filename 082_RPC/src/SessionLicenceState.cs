using GalroVik.FW.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Server.Service.Serialisation;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Helper;

internal static class SessionLicenceState
{
    private static readonly object verrou = new object();
    private static (CleSession, ISerialisationSimple) serialisation;
    /// <summary>
    /// Shared by every session and guarded by verrou. The serialisation pair ties one serialiser to
    /// the session key it was created for.
    /// </summary>
    private static MyIdentity.Server.ServicePersistanceLicence.IPersistanceLicenceSimple persistanceLicence;

    /// <summary>
    /// The serialiser of the session, null for any other key.
    /// </summary>
    internal static ISerialisationSimple Session(CleSession cleSession)
    {
        lock (verrou)
            return serialisation.Item1 == cleSession ? serialisation.Item2 : null;
    }

    /// <summary>
    /// A new serialiser, initialised, for the session; it takes the place of the one before.
    /// </summary>
    internal static void AjouterSession(CleSession cleSession)
    {
        var serialisationSimple = new Serialisation();
        serialisationSimple.Initialiser();
        lock (verrou)
            serialisation = (cleSession, serialisationSimple);
    }

    internal static void FermerSession(CleSession cleSession)
    {
        lock (verrou)
        {
            if (serialisation.Item1 == cleSession)
                serialisation = default;
        }
    }

    /// <summary>
    /// The accounts of the licence store, read without a session.
    /// </summary>
    internal static RetourAvecErreur<List<MyIdentity.BI.DTO.CompteDTO>> ListerSansConnexion()
    {
        lock (verrou)
        {
            persistanceLicence ??= FabriquePersistanceLicence.Fabriquer();
            var comptes = persistanceLicence.GetComptes();
            return comptes.TryGetRetour(out var liste) ? new RetourAvecErreur<List<MyIdentity.BI.DTO.CompteDTO>>(liste ?? new List<MyIdentity.BI.DTO.CompteDTO>(), true) : new RetourAvecErreur<List<MyIdentity.BI.DTO.CompteDTO>>(comptes);
        }
    }

    /// <summary>
    /// The account read from the licence store.
    /// </summary>
    internal static RetourAvecErreur<InfoCompte> InfoCompte(int idCompte)
    {
        lock (verrou)
        {
            persistanceLicence ??= FabriquePersistanceLicence.Fabriquer();
            var compte = persistanceLicence.GetCompteLightById(idCompte);
            return compte.TryGetRetour(out var dto) ? new RetourAvecErreur<InfoCompte>(dto.ToInfoCompte(), true) : new RetourAvecErreur<InfoCompte>(compte);
        }
    }
}
