using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Authentification;

namespace VelmeRex.BI.Persistance.Classe;

public sealed partial class PersistanceMySystemCenterClient
{
    /// <summary>
    /// Whether the project is served under the server's licences, with the Center's addresses that the server's
    /// authentication service gives. A local project has neither: no licence is asked and no address is known.
    /// </summary>
    public async Task<RetourAvecErreur<(bool isLicenceNecessaire, InfosCenterDTO infosCenter)>> GetInfosServeurAsync()
    {
        if (_Configuration is not ConfigurationServeur)
        {
            return new RetourAvecErreur<(bool, InfosCenterDTO)>((false, default(InfosCenterDTO)));
        }

        return await Task.Run(() =>
        {
            using ServiceAuthentificationClient authentification = new(_Configuration, Jeton.Produit);
            RetourAvecErreurEtWarning initialisation = authentification.Initialiser(false);
            if (!initialisation.IsOperationReussie)
            {
                return new RetourAvecErreur<(bool, InfosCenterDTO)>(messageErreur: initialisation.Message, detailErreur: initialisation.Detail);
            }

            RetourAvecErreur<InfosCenterDTO> infos = authentification.GetInfosCenter();
            return infos.TryGetRetour(out InfosCenterDTO infosCenter)
                ? new RetourAvecErreur<(bool, InfosCenterDTO)>((true, infosCenter))
                : new RetourAvecErreur<(bool, InfosCenterDTO)>(infos);
        });
    }
}
