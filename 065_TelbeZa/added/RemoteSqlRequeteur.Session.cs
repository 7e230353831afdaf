using GalroVik.FW.Helper;
using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using TelbeZa.RPC;

/// <summary>
/// Ouverture et fermeture de la session du requêteur SQL distant, comme les autres requêteurs (ServiceRequeteurExcelGRPC) :
/// la session s'ouvre à la construction, se ferme au finaliseur, et aucune exception n'en sort.
/// </summary>
internal sealed partial class RemoteSqlRequeteur
{
    private RetourAvecErreur _ouvrirGrpc()
    {
        try
        {
            return _grpcClient.InitialiserSession(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    private void _fermerGrpc()
    {
        try
        {
            _grpcClient.FermerSession(new Empty());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }
}
