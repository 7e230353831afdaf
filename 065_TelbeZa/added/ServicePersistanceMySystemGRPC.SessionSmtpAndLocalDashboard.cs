using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;

namespace MyKernel.RPC.Client
{
    /// <summary>
    /// Les membres de IPersistanceMySystemSimple que les morceaux du client ne portent pas (pièces absentes du snapshot).
    /// </summary>
    public sealed partial class ServicePersistanceMySystemGRPC
    {
        /// <summary>
        /// Initialise la persistance du serveur pour ce jeton puis, s'il a répondu, tient le bail (RefreshTimer : un Ping
        /// toutes les 15 s, OnFaulted quand le serveur ne répond plus) et écoute ses rappels (CallBackCycleListeGRPC).
        /// </summary>
        public RetourAvecErreur Initialiser(Jeton jeton)
        {
            try
            {
                RetourAvecErreur retour = persistanceClient.InitialiserPersistanceMySystem(new InitialiserPersistanceMySystemRequest { Jeton = jeton.ToProto() }).ToRetour();
                if (retour.IsOperationReussie)
                {
                    resourceLease = new RefreshTimer(this, callBackHandler.OnFaulted);
                    CallBackCycleListeGRPC();
                }

                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        /// <summary>
        /// Aucun appel de PersistanceMySystemService ne charge le serveur SMTP Gray : il se lit dans les fichiers du projet
        /// (ServicePersistanceMySystemFichierBase), pas à distance.
        /// </summary>
        public RetourAvecErreur<GroupePersistantBinaire> ChargerServeurSMTPGray()
            => throw new NotSupportedException(nameof(ChargerServeurSMTPGray));

        /// <summary>
        /// L'enregistrement local d'un dashboard écrit dans les fichiers du projet (ServicePersistanceMySystemFichierBase) ;
        /// à distance, c'est EnregistrerDashboardDistant.
        /// </summary>
        public RetourAvecErreur EnregistrerDashboardLocal(ItemPersistantBinaire groupe, int niveauHeritage = 0, EnumTypeStockageFichier typeStockageMySystem = EnumTypeStockageFichier.XML)
            => throw new NotSupportedException(nameof(EnregistrerDashboardLocal));
    }
}
