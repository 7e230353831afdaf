/*
 * Streams product authorisations to a gRPC client: the request's project id and user are checked
 * against each feature that can be launched from the center, and one AutorisationProduit is
 * written per feature, in the order the feature list yields them.
 */
using Grpc.Core;

using TelbeZa.RPC;

using MyException.FW.Classe;

using MyIdentity.Service.Interface;

namespace MyServer.RPC.ServiceAutorisationProjet;

public sealed partial class ServiceAutorisationProjet : CenterAutorisationProjetService.CenterAutorisationProjetServiceBase
{
    public sealed override async Task CheckProductRights(CheckProductsRightsRequest request, IServerStreamWriter<AutorisationProduit> responseStream, ServerCallContext context)
    {
        var projetId = request.Cart.Localisation.IdProject;

        var user = request.Cart.User.ToUserDTO();

        // The enumerable is lazy, so each rights check runs just before its message is written,
        // and an empty feature list writes nothing.
        foreach (var autorisation in GetAutorisationsProduits(projetId, user))
        {
            await responseStream.WriteAsync(autorisation);
        }
    }

    private static IEnumerable<AutorisationProduit> GetAutorisationsProduits(string projetId, MyIdentity.BI.Interface.IUtilisateurLicence user)
    {
        foreach (var result in MyKernel.BI.BI.MyEnum.EnumProduitsOptionsHelper.GetFonctionnalitesLancablesDepuisCenter())
        {
            var retour = Helper.AutorisationProjetHelper.CheckProductRights(projetId, result.option, user);

            // A result whose TryGetRetour fails counts as unauthorised, the same as a false value.
            var isAutorise = retour.TryGetRetour(out var aurotisation) && aurotisation;

            yield return new AutorisationProduit()
            {
                Produit = MyIdentity.BI.MyEditeur.Editeur.GetCode(result.produit),
                IsAutorise = isAutorise
            };
        }
    }
}
