using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.Service.Converters;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client
{
    public sealed partial class ServiceAuthentificationGRPC
    {
        /// <summary>
        /// Initialise le service d'authentification du serveur puis, s'il a répondu, écoute ses
        /// rappels (IsAlive, DeconnecterUtilisateur).
        /// </summary>
        public RetourAvecErreur Initialiser(CancellationToken cancelToken)
        {
            try
            {
                RetourAvecErreur retour = _AuthentificationServiceClient.Initialiser(new Empty(), cancellationToken: cancelToken).ToRetour();
                if (retour.IsOperationReussie)
                {
                    AbonnerCallBack();
                }

                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }
    }
}
