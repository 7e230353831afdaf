using GalroVik.FW.Classe;
using MyIdentity.BI.Service.Interface;

internal static class SessionLicenceState
{
    private static readonly object verrou = new object();
    private static (CleSession, ISerialisationSimple) serialisation;
    /// <summary>
    /// Shared by every session and guarded by verrou. The serialisation pair ties one serialiser to
    /// the session key it was created for.
    /// </summary>
    private static MyIdentity.Server.ServicePersistanceLicence.IPersistanceLicenceSimple persistanceLicence;
}
