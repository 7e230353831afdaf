/*
 * Pairs one client's authentication with the server stream its callbacks are written to. The
 * constructor builds the licence persistence object once per writer through the factory.
 * GetAuthentification wraps the stored authentication in a result already marked successful.
 */
using Grpc.Core;
using MyIdentity.Server;
using MyIdentity.Server.ServicePersistanceLicence;
using TelbeZa.RPC;

internal sealed class LicenceAuthCallBackWriter : ExpiringCallBackWriter<CallBackAuthResponse>
{
    private readonly Authentification _authen;
    private readonly IPersistanceLicenceSimple _persistance;
    public LicenceAuthCallBackWriter(Authentification authen, IServerStreamWriter<CallBackAuthResponse> callBackAuth) : base(callBackAuth)
    {
        _authen = authen;
        _persistance = FabriquePersistanceLicence.Fabriquer();
    }

    internal Authentification Authentification => _authen;

    internal MyException.FW.Classe.RetourAvecErreur<Authentification> GetAuthentification() => new(_authen, true);

    internal IPersistanceLicenceSimple GetPersistanceLicence() => _persistance;
}
