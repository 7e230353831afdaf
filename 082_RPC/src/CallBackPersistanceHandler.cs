using Grpc.Core;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Persistance;
using TelbeZa.RPC;
using Jeton = MyKernel.BI.Classe.Jeton;

/// <summary>
/// Sends persistence callbacks to a gRPC server stream; the expiring-writer base class owns the
/// stream given to it.
/// </summary>
internal sealed class CallBackPersistanceHandler : ExpiringCallBackWriter<CallBackResponsePersistanceMySystem>
{
    #region fields
    private readonly Jeton _Jeton;
    private readonly ConfigurationMySystemLocal _ConfigurationLocal;
    private readonly ServicePersistanceMySystemFichierBase _ServicePersistance;
    #endregion

    #region constructors
    /// <summary>
    /// The token, local configuration and persistence service are kept together so that replies on
    /// this stream act within that request's context.
    /// </summary>
    public CallBackPersistanceHandler(Jeton jeton, ConfigurationMySystemLocal configurationLocal, ServicePersistanceMySystemFichierBase servicePersistance, IServerStreamWriter<CallBackResponsePersistanceMySystem> callBack) : base(callBack)
    {
        _Jeton = jeton;
        _ConfigurationLocal = configurationLocal;
        _ServicePersistance = servicePersistance;
    }
    #endregion

    #region methods
    public Jeton GetJeton() => _Jeton;

    public ConfigurationMySystemLocal ObtenirConfigurationMySystemLocal() => _ConfigurationLocal;

    /// <summary>
    /// The session's persistence; a session opened without one raises an error.
    /// </summary>
    public ServicePersistanceMySystemFichierBase GetPersistanceMySystemOuLevee()
    {
        return _ServicePersistance ?? throw new InvalidOperationException(MyTranslation.FW.Traduction.rs_ErreurSessionServeur);
    }

    /// <summary>
    /// The project that the session opened, read and written through its persistence.
    /// </summary>
    public ServicePersistanceMySystemFichierBase GetProjetActif() => GetPersistanceMySystemOuLevee();

    public ServicePersistanceMySystemFichierBase GetPersistanceClient() => GetPersistanceMySystemOuLevee();

    /// <summary>
    /// The session's token, which names its project.
    /// </summary>
    public Jeton GetCleSession() => _Jeton;

    /// <summary>
    /// The session's token, read for the name of its project.
    /// </summary>
    public Jeton GetInfosProjet() => _Jeton;

    public Jeton GetTicketFilAriane() => _Jeton;

    /// <summary>
    /// The configuration of the session's project, read for its name.
    /// </summary>
    public ConfigurationMySystemLocal GetPersistanceExterneService() => _ConfigurationLocal;

    /// <summary>
    /// The session's persistence, which reads the impacts that the project's logs and workbooks record.
    /// </summary>
    public ServicePersistanceMySystemFichierBase GetEngine() => GetPersistanceMySystemOuLevee();
    #endregion
}
